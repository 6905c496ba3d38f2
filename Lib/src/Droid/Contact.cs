namespace Lib.Droid
{
    /// <summary>
    /// A contact of the device's address book.
    /// </summary>
    public struct Contact
    {
        public long Id { get; set; }
        public string DisplayName { get; set; }
        public Android.Net.Uri PhotoUri { get; set; }
    }

    /// <summary>
    /// One phone number of a contact, with its label (e.g. "Work").
    /// </summary>
    public class ContactPhoneNumber
    {
        public string PhoneNumber { get; set; }
        public string Label { get; set; }
    }
}
