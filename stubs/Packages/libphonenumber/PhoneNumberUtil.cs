// Stand-in for the libphonenumber binding the app imports as `libphonenumber`
// (PhoneNumberUtil.Instance, AsYouTypeFormatter): hands on to the NuGet package
// libphonenumber-csharp (namespace PhoneNumbers), which does the formatting.
namespace libphonenumber
{
    public sealed class PhoneNumberUtil
    {
        public static PhoneNumberUtil Instance { get; } = new PhoneNumberUtil();

        public AsYouTypeFormatter GetAsYouTypeFormatter(string regionCode)
        {
            return new AsYouTypeFormatter(regionCode);
        }
    }

    /// <summary>
    /// The package's as-you-type formatter (InputDigit, Clear) under the name the app uses.
    /// </summary>
    public class AsYouTypeFormatter : PhoneNumbers.AsYouTypeFormatter
    {
        public AsYouTypeFormatter(string regionCode)
            : base(regionCode, PhoneNumbers.PhoneNumberUtil.GetInstance())
        {
        }
    }
}
