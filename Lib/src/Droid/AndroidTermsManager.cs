/*
 * Stores terms and conditions text per language as files in the app's personal folder. A read
 * looks for "terms" plus the language plus ".txt" there; on a miss it loads the bundled asset of
 * the same name and tries to save it, so later reads come from disk. For example, language "en"
 * uses the file and asset "termsen.txt". Write errors and asset errors are logged rather than
 * thrown.
 */
using System;
using System.IO;
using Android.App;
using Android.Content.Res;
using Lib.Common;

namespace Lib.Droid
{
    public class AndroidTermsManager : TermsManager
    {
        public AndroidTermsManager()
        {
        }

        protected override string ReadTermsFromDisk(string language)
        {
            var BodyTerms = string.Empty;
            var termsPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "terms" + language + ".txt");
            bool exists = File.Exists(termsPath);
            if (exists)
            {
                // An existing file always wins over the bundled asset, so text saved by
                // WriteTermsToDisk replaces the shipped version.
                BodyTerms = File.ReadAllText(termsPath);
                return BodyTerms;
            }
            else
            {
                // If the asset is missing too, this text is empty.
                BodyTerms = GetInitialTermsAndConditionsVersion(language);
                try
                {
                    // A failed save is only logged; the asset text is still returned for this
                    // call.
                    File.WriteAllText(termsPath, BodyTerms);
                }
                catch (Exception ex)
                {
                    Logger.Writeline(ex.Message);
                }
                return BodyTerms;
            }
        }

        protected override bool WriteTermsToDisk(string terms, string language)
        {
            var termsPath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "terms" + language + ".txt");
            try
            {
                // Overwrites any earlier terms for this language; true reports the save succeeded.
                File.WriteAllText(termsPath, terms);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Writeline(ex.Message);
                return false;
            }
        }
        private string GetInitialTermsAndConditionsVersion(string language)
        {
            var BodyTerms = string.Empty;
            AssetManager assets = Application.Context.Assets;
            try
            {
                // Access.Buffer opens the asset for reading the whole text at once, and the using
                // block closes the stream.
                using (StreamReader sr = new StreamReader(assets.Open("terms" + language + ".txt", Android.Content.Res.Access.Buffer)))
                {
                    BodyTerms = sr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // On any read error the empty string is returned.
                Logger.Writeline(ex.Message);
            }
            return BodyTerms;
        }
    }
}
