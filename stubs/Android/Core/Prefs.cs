// Stand-in for Android.Content.ISharedPreferences (and its editor), Android.Content.PM (PackageManager,
// PackageInfo, Permission) and Android.Manifest.Permission. Preferences persist as a JSON file per name in
// the app's data folder (ANDROID_DATA_DIR/shared_prefs/NAME.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.Runtime;

namespace Android.Content
{
    public interface ISharedPreferences : IJavaObject
    {
        bool Contains(string key);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        float GetFloat(string key, float defValue);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();

        readonly string path;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        // One instance per name (per data folder), read from its file on first use.
        public static SharedPreferences Open(string name)
        {
            // Android keeps each preferences file as XML (shared_prefs/NAME.xml) rather than as
            // JSON.
            var path = Path.Combine(AndroidStub.Phone.DataDir, "shared_prefs", name + ".json");
            lock (open)
            {
                if (!open.TryGetValue(path, out var prefs))
                    open[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        SharedPreferences(string path)
        {
            this.path = path;
            if (!File.Exists(path))
                return;
            using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    switch (p.Value.ValueKind)
                    {
                        case JsonValueKind.True:
                        case JsonValueKind.False: values[p.Name] = p.Value.GetBoolean(); break;
                        case JsonValueKind.String: values[p.Name] = p.Value.GetString(); break;
                        case JsonValueKind.Number:
                            values[p.Name] = p.Value.TryGetInt32(out var i) ? i : p.Value.TryGetInt64(out var l) ? (object)l : (float)p.Value.GetDouble();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Numbers are converted between int, long and float here, so GetLong on a stored int
        /// returns the value. Android throws ClassCastException for any stored value whose type
        /// differs from the one asked for.
        /// </summary>
        T Get<T>(string key, T defValue)
        {
            lock (values)
            {
                if (!values.TryGetValue(key, out var v))
                    return defValue;
                if (v is T t)
                    return t;
                if (v is IConvertible && typeof(T) != typeof(string) && typeof(T) != typeof(bool) && !(v is string) && !(v is bool))
                    return (T)Convert.ChangeType(v, typeof(T));
                throw new Java.Lang.ClassCastException(v.GetType().Name + " cannot be cast to " + typeof(T).Name);
            }
        }

        public bool Contains(string key)
        {
            lock (values)
                return values.ContainsKey(key);
        }

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        // Applies the editor's changes and writes the whole file.
        bool Write(Dictionary<string, object> changes, bool clear)
        {
            lock (values)
            {
                if (clear)
                    values.Clear();
                foreach (var kv in changes)
                {
                    if (kv.Value == null)
                        values.Remove(kv.Key);
                    else
                        values[kv.Key] = kv.Value;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var temp = path + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
                File.Move(temp, path, true);
                return true;
            }
        }

        class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly Dictionary<string, object> changes = new Dictionary<string, object>();
            bool clear;

            public Editor(SharedPreferences prefs) { this.prefs = prefs; }

            ISharedPreferencesEditor Put(string key, object value)
            {
                lock (changes)
                    changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            public ISharedPreferencesEditor Clear()
            {
                clear = true;
                return this;
            }

            public bool Commit()
            {
                Dictionary<string, object> pending;
                lock (changes)
                {
                    pending = new Dictionary<string, object>(changes);
                    changes.Clear();
                }
                var result = prefs.Write(pending, clear);
                clear = false;
                return result;
            }

            /// <summary>
            /// Android's Apply writes the file in the background and returns at once; in this stub
            /// it writes synchronously, the same as Commit.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
        MetaData = 128,
        Permissions = 4096,
    }

    public partial class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        // The app installed on the phone, as its manifest (AndroidManifest.xml next to the app) declares it.
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AndroidStub.Phone.PackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName, VersionName = AndroidStub.Phone.VersionName, VersionCode = AndroidStub.Phone.VersionCode };
        }

        public partial class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android
{
    public static partial class Manifest
    {
        public static partial class Permission
        {
            public const string ReadContacts = "android.permission.READ_CONTACTS";
            public const string WriteContacts = "android.permission.WRITE_CONTACTS";
            public const string ReadCallLog = "android.permission.READ_CALL_LOG";
            public const string WriteCallLog = "android.permission.WRITE_CALL_LOG";
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string AccessWifiState = "android.permission.ACCESS_WIFI_STATE";
            public const string Internet = "android.permission.INTERNET";
            public const string WakeLock = "android.permission.WAKE_LOCK";
        }
    }
}
