/*
 * Implements ITranslationService by looking up Android string resources by name in the app's
 * package and filling in placeholders with string.Format.
 */
using Android.App;
using Lib.Common;
using Lib.Common.Contracts;

namespace App.Droid.Utilities
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class AndroidTranslationService: ITranslationService
    {
        public string GetString(string key, params string[] values)
        {
            var text = GetStringResourceByName(key);
            // With no values the text is returned as is, so braces in it are never parsed as
            // placeholders.
            if (values.Length == 0)
            {
                return text; 
            }
            text = string.Format(text, values);
            return text;
        }

        private string GetStringResourceByName(string aString)
        {
            string packageName = Application.Context.PackageName;
            int resId = Application.Context.Resources.GetIdentifier(aString, "string", packageName);
            // An unknown key returns a visible marker string containing the key instead of
            // throwing.
            if(resId == 0)
            {
                return "__STRINGNOTFOUND: " + aString + "__";
            }
            return Application.Context.GetString(resId);
        }
    }
}
