using System.Text.RegularExpressions;

namespace App.Droid.Extensions
{
    public static class RegexHelper
    {
        /// <summary>
        /// Gets the regular expression to check what is allowed in the textview on the keypad page
        /// </summary>
        /// <returns></returns>
        public static Regex AllowedExternalKeyboardInputRegex()
        {
            // Matches exactly one character.
            return new Regex(@"^[0-9*+#]$");
        }

        public static Regex AllowedPhonenumberOnLogin()
        {
            // Ten-digit number starting 04, third digit 0, 1 or 4-9; \d{0} matches nothing.
            return new Regex(@"^(04)([014-9])\d{0}\d{7}$");
        }
    }
}
