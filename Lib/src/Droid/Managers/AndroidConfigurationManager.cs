/*
 * Implements IConfigurationManager over Android shared preferences, adding int getters and
 * setters. One editor is created at construction and reused; every setter puts a single value and
 * commits at once, so each write is stored synchronously before the setter returns.
 */
using Android.Content;
using Lib.Common;

namespace Lib.Droid.Managers
{
    /// <summary>
    /// Settings live in the private "Talbetor" preference file. Missing keys give false, 0 or null.
    /// </summary>
    public class AndroidConfigurationManager : IConfigurationManager
    {
        ISharedPreferences preferences;
        /// <summary>
        /// Shared by all setters; each Commit writes whatever this editor has pending.
        /// </summary>
        ISharedPreferencesEditor editor;
        
        public AndroidConfigurationManager()
        {
            Context context = IoC.Current.Resolve<Context>();
            preferences = context.GetSharedPreferences("Talbetor", FileCreationMode.Private);
            editor = preferences.Edit();
        }
        
        public bool GetBool(string key)
        {
            return preferences.GetBoolean(key, false);

        }

        public int GetInt(string key)
        {
            return preferences.GetInt(key, 0);
        }
        
        public string GetString(string key)
        {
            return preferences.GetString(key, null);
        }

        public void SetBool(string key, bool value)
        {
            editor.PutBoolean(key, value);
            // Commit blocks until the value is written; its bool success result is ignored.
            editor.Commit();
        }

        public void SetInt(string key, int value)
        {
            editor.PutInt(key, value);
            editor.Commit();
        }

        public void SetString(string key, string value)
        {
            editor.PutString(key, value);
            editor.Commit();
        }
    }
}
