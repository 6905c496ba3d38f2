/*
 * Runs the contacts provider against the stub phone's contact data, reloaded before each test. The
 * tests cover listing, favorites, lookup by number, number order and labels, empty results without
 * read permission, and adding the handover contact only once.
 */
using System.Linq;
using Lib.Common;
using Lib.Droid;
using Xunit;

namespace Droid.Tests
{
    /// <summary>
    /// AndroidContactsProvider's queries over the device's contacts (droid-data.json).
    /// </summary>
    public class ContactsTests
    {
        readonly IContactsProvider contacts;

        public ContactsTests()
        {
            Setup.Boot();
            // Boot does its work only once per process, so this reload is what discards contacts
            // that earlier tests added.
            AndroidStub.Phone.Reload();
            contacts = IoC.Current.Resolve<IContactsProvider>();
        }

        [Fact]
        public void ContactsWithNumbersFavoritesAndLookupByNumber()
        {
            Assert.Equal(new[] { "Eva Peeters", "Gina" }, contacts.GetAllContacts().Select(c => c.DisplayName).OrderBy(n => n));
            var eva = Assert.Single(contacts.GetAllFavorites());
            Assert.Equal("Eva Peeters", eva.DisplayName);
            Assert.Equal("Gina", contacts.GetContactByPhoneNumber("+32470999888").Value.DisplayName);
            // An unknown number gives null rather than throwing.
            Assert.Null(contacts.GetContactByPhoneNumber("+32470000000"));

            var numbers = contacts.GetPhoneNumbersForContact(eva);
            Assert.Equal(new[] { "0470 12 34 56", "+3222000777" }, numbers.Select(n => n.PhoneNumber));
            Assert.Equal("Office", numbers[1].Label);
        }

        [Fact]
        public void WithoutContactsPermissionNothingIsRead()
        {
            AndroidStub.Phone.Revoke(Android.Manifest.Permission.ReadContacts);
            try
            {
                Assert.Empty(contacts.GetAllContacts());
                Assert.Null(contacts.GetContactByPhoneNumber("+32470999888"));
            }
            finally
            {
                // Restores the permission even if an assertion fails, because the stub phone's
                // state is shared with later tests.
                AndroidStub.Phone.Grant(Android.Manifest.Permission.ReadContacts);
            }
        }

        [Fact]
        public void HandoverContactIsAddedOnceWithItsThreeNumbers()
        {
            contacts.AddHandOverContact();
            // The second call must not create a duplicate. Looking up one of its numbers then
            // finds one contact carrying three numbers.
            contacts.AddHandOverContact();
            var handover = contacts.GetContactByPhoneNumber("+32400000002");
            Assert.Equal("Alnotia Handover", handover.Value.DisplayName);
            Assert.Equal(3, contacts.GetPhoneNumbersForContact(handover.Value).Count);
        }
    }
}
