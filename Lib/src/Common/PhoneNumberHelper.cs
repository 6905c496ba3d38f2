/*
 * Works on phone numbers as plain strings. A string extension deletes a list of substrings, and
 * the helper strips formatting, checks the allowed characters, folds Belgian country prefixes into
 * a leading 0 and turns 04 numbers into +32 form.
 */
using System;
using System.Text.RegularExpressions;

namespace Lib.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// Each entry is removed with String.Replace in array order. An empty entry makes
        /// String.Replace throw an ArgumentException.
        /// </summary>
        public static string Replace(this string rawstring, string[] replaces)
        {
            foreach (string replace in replaces)
                rawstring = rawstring.Replace(replace, "");

            return rawstring;
        }
    }
    /// <summary>
    /// Helper methods to clean up Belgian phone numbers and convert them between local and international notation.
    /// </summary>
    public static class PhoneNumberHelper
    {
        public static string CleanAndFormatToBelgiumPhoneNumber(string number)
        {
            // Every non-digit is removed, '+' included, so "+32 470 00 00 00" becomes
            // "32470000000", matches the "32" test below and comes out as "0470000000".
            number = new Regex("[^\\d]").Replace(number, String.Empty);

            if (number.StartsWith("0032"))
            {
                // After this step the number starts with "0", so the "32" test below no longer
                // matches.
                number = "0" + number.Substring(4);
            }
            if (number.StartsWith("32"))
            {
                number = "0" + number.Substring(2);
            }

            return number;
        }

        public static string StripPhonenumber(string phonenumber)
        {
            // Keeps '+', '*' and '#', so the result still contains the dial characters that
            // IsValidPhonenumber accepts.
            phonenumber = phonenumber.Replace(new string[] { "(", ")", "-", "_", " " });

            return phonenumber;
        }

        /// <summary>
        /// Digits, '+', '*' and '#' only, besides the ( ) - _ that StripPhonenumber removes.
        /// </summary>
        public static bool IsValidPhonenumber(string phonenumber)
        {
            // Spaces are not in the pattern, so a number with spaces fails; an empty string also
            // fails because at least one character is required.
            return Regex.IsMatch(phonenumber, "^[0-9+*#()_-]+$");
        }

        public static string PhoneNumberToMSISDN(string number)
        {
            // "0470000000" gives "+32470000000": the leading 0 is dropped and spaces are removed
            // only from the rest. The string "04" by itself is not longer than 2 and is returned
            // unchanged.
            if(number.Length > 2 && number.Substring(0, 2) == "04")
            {
                return "+32" + number.Substring(1).Replace(" ", "");
            }
            else
            {
                return number;
            }
        }
    }
}
