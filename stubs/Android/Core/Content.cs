// Stand-in for Android.Content (non-UI half): Context (broadcasts, services, system services, preferences,
// content resolver, package), ContextWrapper, Intent, IntentFilter, BroadcastReceiver, ComponentName,
// IServiceConnection and the flags and enums these take.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string TelephonyService = "phone";
        public const string WifiService = "wifi";
        public const string ConnectivityService = "connectivity";
        public const string SensorService = "sensor";
        public const string PowerService = "power";
        public const string NotificationService = "notification";
        public const string AudioService = "audio";

        protected Context() { }

        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            BindSelf();
        }

        public virtual Context ApplicationContext => Application.Context;

        public virtual string PackageName => AndroidStub.Phone.PackageName;

        public virtual PM.PackageManager PackageManager => PM.PackageManager.Instance;

        public virtual ContentResolver ContentResolver => ContentResolver.Instance;

        public virtual Java.Lang.Object GetSystemService(string name) => AndroidStub.Phone.GetSystemService(name);

        /// <summary>
        /// The mode argument is ignored in this stub and the preferences are opened by name alone,
        /// whereas Android checks the mode and rejects the world-readable and world-writable modes
        /// on newer versions.
        /// </summary>
        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        // Global broadcasts: every receiver registered on any context whose filter matches, on the main thread.
        public virtual void SendBroadcast(Intent intent) => BroadcastRegistry.Global.Send(intent);

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            BroadcastRegistry.Global.Register(receiver, filter);
            // Always null in this stub, whereas Android returns the current sticky broadcast that
            // matches the filter, if there is one. The receiver goes into the single global
            // registry whichever context this is called on.
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => BroadcastRegistry.Global.Unregister(receiver);

        public virtual ComponentName StartService(Intent service) => Services.Start(service);

        public virtual bool StopService(Intent service) => Services.Stop(service);

        public virtual bool BindService(Intent service, IServiceConnection conn, Bind flags) => Services.BindTo(service, conn, flags);

        public virtual void UnbindService(IServiceConnection conn) => Services.Unbind(conn);
    }

    public partial class ContextWrapper : Context
    {
        Context baseContext;

        public ContextWrapper() { }

        public ContextWrapper(Context baseContext) { this.baseContext = baseContext; }

        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Android's ContextWrapper hands every Context call on to its base context. This stub
        /// keeps the base only for this property, and the inherited members still go to the shared
        /// stub services.
        /// </summary>
        public Context BaseContext => baseContext;

        protected virtual void AttachBaseContext(Context @base)
        {
            // Android throws IllegalStateException when a base context is already set, but this
            // stub simply replaces it.
            baseContext = @base;
        }
    }

    public enum FileCreationMode
    {
        Private = 0,
        Append = 32768,
    }

    [Flags]
    public enum Bind
    {
        None = 0,
        AutoCreate = 1,
    }

    [Flags]
    public enum ActivityFlags
    {
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000,
        NoHistory = 0x40000000,
        ReorderToFront = 0x00020000,
        ClearTask = 0x00008000,
    }

    public enum TrimMemory
    {
        Complete = 80,
        Moderate = 60,
        Background = 40,
        UiHidden = 20,
        RunningCritical = 15,
        RunningLow = 10,
        RunningModerate = 5,
    }

    public interface IComponentCallbacks : IJavaObject
    {
        void OnConfigurationChanged(Res.Configuration newConfig);
        void OnLowMemory();
    }

    public interface IComponentCallbacks2 : IComponentCallbacks
    {
        void OnTrimMemory(TrimMemory level);
    }

    public interface IServiceConnection : IJavaObject
    {
        void OnServiceConnected(ComponentName name, IBinder service);
        void OnServiceDisconnected(ComponentName name);
    }

    public partial class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public ComponentName(Context context, Type type) : this(context.PackageName, type.FullName)
        {
            Type = type;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        // The managed class the component names (an activity or a service of the app).
        public Type Type { get; }

        public override string ToString() => "ComponentInfo{" + PackageName + "/" + ClassName + "}";
    }

    public partial class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionCallButton = "android.intent.action.CALL_BUTTON";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionHeadsetPlug = "android.intent.action.HEADSET_PLUG";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryDefault = "android.intent.category.DEFAULT";

        readonly List<string> categories = new List<string>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public Intent(Intent o)
        {
            Action = o.Action;
            Data = o.Data;
            Component = o.Component;
            Flags = o.Flags;
            Package = o.Package;
            categories.AddRange(o.categories);
            if (o.Extras != null)
                Extras = new Bundle(o.Extras);
        }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public string Scheme => Data?.Scheme;

        public ComponentName Component { get; set; }

        public ActivityFlags Flags { get; set; }

        public string Package { get; private set; }

        public ICollection<string> Categories => categories.Count == 0 ? null : categories;

        public Bundle Extras { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent SetPackage(string packageName)
        {
            Package = packageName;
            return this;
        }

        public Intent AddCategory(string category)
        {
            categories.Add(category);
            return this;
        }

        public bool HasCategory(string category) => categories.Contains(category);

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        Intent Put(string name, object value)
        {
            if (Extras == null)
                Extras = new Bundle();
            Extras.Put(name, value);
            return this;
        }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, Java.IO.ISerializable value) => Put(name, value);

        public Intent PutExtras(Bundle extras)
        {
            if (Extras == null)
                Extras = new Bundle();
            Extras.PutAll(extras);
            return this;
        }

        public bool HasExtra(string name) => Extras != null && Extras.ContainsKey(name);

        public string GetStringExtra(string name) => Extras?.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => Extras == null ? defaultValue : Extras.GetInt(name, defaultValue);

        public long GetLongExtra(string name, long defaultValue) => Extras == null ? defaultValue : Extras.GetLong(name, defaultValue);

        public bool GetBooleanExtra(string name, bool defaultValue) => Extras == null ? defaultValue : Extras.GetBoolean(name, defaultValue);

        public Java.IO.ISerializable GetSerializableExtra(string name) => Extras?.GetSerializable(name);

        public override string ToString()
        {
            // Android leaves out act when the action is null and writes the component as
            // package/class. This stub always writes act= and gives only the class name.
            return "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Component != null ? " cmp=" + Component.ClassName : "")
                + (Extras != null ? " " + Extras : "") + " }";
        }
    }

    public partial class IntentFilter : Java.Lang.Object
    {
        readonly List<string> actions = new List<string>();
        readonly List<string> categories = new List<string>();

        public IntentFilter() { }

        public IntentFilter(string action) { actions.Add(action); }

        public void AddAction(string action) => actions.Add(action);

        public void AddCategory(string category) => categories.Add(category);

        public bool HasAction(string action) => actions.Contains(action);

        // An intent matches when its action is one of the filter's and each of its categories is too.
        public bool Matches(Intent intent)
        {
            return intent.Action != null && actions.Contains(intent.Action)
                && (intent.Categories == null || intent.Categories.All(categories.Contains));
        }
    }

    public abstract partial class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }

        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract void OnReceive(Context context, Intent intent);
    }

    // One registry of receivers and filters: the system's (global) or an app's LocalBroadcastManager.
    class BroadcastRegistry
    {
        public static readonly BroadcastRegistry Global = new BroadcastRegistry();

        readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

        public void Register(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
                receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
        }

        public void Unregister(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                if (receivers.RemoveAll(r => r.Key == receiver) == 0)
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        // Each matching receiver gets the intent once, in registration order, on the main thread. True when any matched.
        public bool Send(Intent intent)
        {
            List<BroadcastReceiver> matching;
            lock (receivers)
                matching = receivers.Where(r => r.Value.Matches(intent)).Select(r => r.Key).Distinct().ToList();
            AndroidStub.Phone.Log("broadcast: " + intent.Action + " -> " + matching.Count + " receiver(s)");
            if (matching.Count > 0)
            {
                // Each receiver is passed Application.Context here, whereas Android passes the
                // context the receiver was registered on.
                Looper.MainLooper.Post(() =>
                {
                    foreach (var receiver in matching)
                        receiver.OnReceive(Application.Context, intent);
                });
            }
            return matching.Count > 0;
        }
    }
}
