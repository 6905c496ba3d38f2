// Stand-in for Android.App (non-UI half): Application (the process's application object), Service with
// started/bound life cycle, the [Application]/[Service] attributes, Notification, NotificationManager,
// PendingIntent.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public partial class Application : ContextWrapper
    {
        static Application current;
        internal readonly List<IComponentCallbacks> ComponentCallbacks = new List<IComponentCallbacks>();

        public Application() { current = this; }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { current = this; }

        // The application object of the process (the one the device created; a plain one when none was).
        public static Context Context
        {
            get
            {
                if (current == null)
                    new Application();
                return current;
            }
        }

        public virtual void OnCreate() { }

        public virtual void OnTerminate() { }

        public void RegisterComponentCallbacks(IComponentCallbacks callback)
        {
            lock (ComponentCallbacks)
                ComponentCallbacks.Add(callback);
        }

        public void UnregisterComponentCallbacks(IComponentCallbacks callback)
        {
            lock (ComponentCallbacks)
                ComponentCallbacks.Remove(callback);
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool AllowBackup { get; set; }
        public bool ResizeableActivity { get; set; }
        public bool Debuggable { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public abstract partial class Service : ContextWrapper, IComponentCallbacks2
    {
        protected Service() { }

        protected Service(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal void Attach(Context context) => AttachBaseContext(context);

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        public abstract IBinder OnBind(Intent intent);

        public virtual bool OnUnbind(Intent intent) => false;

        public virtual void OnRebind(Intent intent) { }

        public virtual void OnDestroy() { }

        public virtual void OnTaskRemoved(Intent rootIntent) { }

        public virtual void OnTrimMemory(TrimMemory level) { }

        public virtual void OnLowMemory() { }

        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }

        public void StopSelf() => Services.StopSelf(this);

        // A foreground service shows its notification for as long as it runs in the foreground.
        public void StartForeground(int id, Notification notification)
        {
            ForegroundId = id;
            AndroidStub.Phone.PostNotification(id, notification);
        }

        public void StopForeground(bool removeNotification)
        {
            if (removeNotification && ForegroundId != 0)
                AndroidStub.Phone.CancelNotification(ForegroundId);
            ForegroundId = 0;
        }

        internal int ForegroundId;
    }

    // The system's service records: one instance per service class, created on start or on an auto-create bind.
    static class Services
    {
        sealed class Record
        {
            public Service Service;
            public IBinder Binder;
            public bool Started;
            public int StartId;
            public readonly List<IServiceConnection> Connections = new List<IServiceConnection>();
        }

        static readonly Dictionary<Type, Record> records = new Dictionary<Type, Record>();

        static Type TypeOf(Intent intent)
        {
            return intent.Component?.Type ?? throw new Java.Lang.IllegalArgumentException("Service Intent must be explicit: " + intent);
        }

        // Called on the main thread.
        static Record Create(Type type)
        {
            if (!records.TryGetValue(type, out var record))
            {
                var service = (Service)Activator.CreateInstance(type);
                service.Attach(Application.Context);
                records[type] = record = new Record { Service = service };
                AndroidStub.Phone.Log("service created: " + type.Name);
                service.OnCreate();
            }
            return record;
        }

        public static ComponentName Start(Intent intent)
        {
            var type = TypeOf(intent);
            Looper.MainLooper.Post(() =>
            {
                var record = Create(type);
                record.Started = true;
                record.Service.OnStartCommand(intent, 0, ++record.StartId);
            });
            return intent.Component;
        }

        public static bool Stop(Intent intent)
        {
            var type = TypeOf(intent);
            Looper.MainLooper.Post(() =>
            {
                if (records.TryGetValue(type, out var record))
                {
                    record.Started = false;
                    DestroyIfUnused(type, record);
                }
            });
            // This stub always returns true, whereas Android's stopService returns false when no
            // matching service was running.
            return true;
        }

        public static void StopSelf(Service service)
        {
            Looper.MainLooper.Post(() =>
            {
                var type = service.GetType();
                if (records.TryGetValue(type, out var record) && record.Service == service)
                {
                    record.Started = false;
                    DestroyIfUnused(type, record);
                }
            });
        }

        public static bool BindTo(Intent intent, IServiceConnection connection, Bind flags)
        {
            var type = TypeOf(intent);
            Looper.MainLooper.Post(() =>
            {
                if (!records.TryGetValue(type, out var record))
                {
                    if ((flags & Bind.AutoCreate) == 0)
                        return;
                    record = Create(type);
                }
                // This stub calls OnBind once per service, whatever the intent, whereas Android
                // caches the binder per distinct intent and calls OnBind again for a different
                // one.
                if (record.Binder == null)
                    record.Binder = record.Service.OnBind(intent);
                record.Connections.Add(connection);
                if (record.Binder != null)
                    connection.OnServiceConnected(intent.Component, record.Binder);
            });
            return true;
        }

        public static void Unbind(IServiceConnection connection)
        {
            Looper.MainLooper.Post(() =>
            {
                foreach (var kv in records.ToList())
                {
                    if (kv.Value.Connections.Remove(connection) && kv.Value.Connections.Count == 0)
                    {
                        // This stub passes null, whereas Android passes the Intent used to bind.
                        // The result is also ignored, so OnRebind is never called here, while
                        // Android calls it on the next bind when OnUnbind returned true.
                        kv.Value.Service.OnUnbind(null);
                        kv.Value.Binder = null;
                        DestroyIfUnused(kv.Key, kv.Value);
                    }
                }
            });
        }

        static void DestroyIfUnused(Type type, Record record)
        {
            if (record.Started || record.Connections.Count > 0)
                return;
            records.Remove(type);
            record.Service.StopForeground(true);
            record.Service.OnDestroy();
            AndroidStub.Phone.Log("service destroyed: " + type.Name);
        }

        // The running services (the device may trim their memory or remove the task).
        public static List<Service> Running
        {
            get { return records.Values.Select(r => r.Service).ToList(); }
        }
    }

    public enum NotificationPriority
    {
        Min = -2,
        Low = -1,
        Default = 0,
        High = 1,
        Max = 2,
    }

    public partial class Notification : Java.Lang.Object
    {
        public string ContentTitle { get; internal set; }
        public string ContentText { get; internal set; }
        public int SmallIcon { get; internal set; }
        public Android.Graphics.Bitmap LargeIcon { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public bool UsesChronometer { get; internal set; }
        public int Priority { get; internal set; }
        public long When { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
        public List<Action> Actions { get; } = new List<Action>();

        public override string ToString()
        {
            return ContentTitle + ": " + ContentText + string.Concat(Actions.Select(a => " [" + a.Title + "]"));
        }

        public partial class Action : Java.Lang.Object
        {
            public Action(int icon, string title, PendingIntent intent)
            {
                Icon = icon;
                Title = title;
                ActionIntent = intent;
            }

            public int Icon { get; }
            public string Title { get; }
            public PendingIntent ActionIntent { get; }
        }
    }

    public partial class NotificationManager : Java.Lang.Object
    {
        public void Notify(int id, Notification notification) => AndroidStub.Phone.PostNotification(id, notification);

        public void Cancel(int id) => AndroidStub.Phone.CancelNotification(id);

        public void CancelAll()
        {
            foreach (var id in AndroidStub.Phone.Notifications.Keys.ToList())
                AndroidStub.Phone.CancelNotification(id);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        NoCreate = 536870912,
        CancelCurrent = 268435456,
        UpdateCurrent = 134217728,
        Immutable = 67108864,
    }

    public enum PendingIntentKind
    {
        Activity,
        Broadcast,
        Service,
    }

    // An intent to be sent later on the app's behalf (by a notification or its action).
    public sealed partial class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Context context, PendingIntentKind kind, Intent[] intents)
        {
            Context = context;
            Kind = kind;
            Intents = intents;
        }

        public Context Context { get; }

        public PendingIntentKind Kind { get; }

        // For an activity: the back stack to build, the last one on top.
        public Intent[] Intents { get; }

        public Intent Intent => Intents[Intents.Length - 1];

        /// <summary>
        /// The stub ignores requestCode and flags and makes a new object on every call, so NoCreate
        /// never yields null, UpdateCurrent and CancelCurrent change nothing, and a OneShot intent
        /// can be sent again; Android reuses a matching PendingIntent instead.
        /// </summary>
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent(context, PendingIntentKind.Broadcast, new[] { intent });

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent(context, PendingIntentKind.Activity, new[] { intent });

        public static PendingIntent GetActivities(Context context, int requestCode, Intent[] intents, PendingIntentFlags flags)
            => new PendingIntent(context, PendingIntentKind.Activity, intents);

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
            => new PendingIntent(context, PendingIntentKind.Service, new[] { intent });

        public void Send()
        {
            switch (Kind)
            {
                case PendingIntentKind.Broadcast:
                    Context.SendBroadcast(Intent);
                    break;
                case PendingIntentKind.Service:
                    Context.StartService(Intent);
                    break;
                default:
                    foreach (var intent in Intents)
                        Context.StartActivity(new Intent(intent).AddFlags(ActivityFlags.NewTask));
                    break;
            }
        }
    }
}
