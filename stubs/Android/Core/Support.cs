// Stand-in for the Android support library's non-UI parts: LocalBroadcastManager, ContextCompat,
// CursorLoader (Android.Support.V4.Content), NotificationCompat, TaskStackBuilder (Android.Support.V4.App),
// LruCache (Android.Support.V4.Util).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Graphics;

namespace Android.Support.V4.Content
{
    // The app's in-process broadcasts: only receivers registered here get them, on the main thread.
    public sealed partial class LocalBroadcastManager : Java.Lang.Object
    {
        static readonly LocalBroadcastManager instance = new LocalBroadcastManager();
        readonly BroadcastRegistry registry = new BroadcastRegistry();

        LocalBroadcastManager() { }

        public static LocalBroadcastManager GetInstance(Context context) => instance;

        public void RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter) => registry.Register(receiver, filter);

        public void UnregisterReceiver(BroadcastReceiver receiver) => registry.Unregister(receiver);

        public bool SendBroadcast(Intent intent) => registry.Send(intent);
    }

    public partial class ContextCompat : Java.Lang.Object
    {
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            // The context argument is ignored and only the stub phone's permission set is asked,
            // whereas Android checks the permission against the given context's process.
            return AndroidStub.Phone.HasPermission(permission) ? Permission.Granted : Permission.Denied;
        }
    }

    // Runs the query on the content resolver (synchronously: the callers call LoadInBackground themselves).
    public partial class CursorLoader : Java.Lang.Object
    {
        readonly Context context;
        readonly Android.Net.Uri uri;
        readonly string[] projection;
        readonly string selection;
        readonly string[] selectionArgs;
        readonly string sortOrder;

        public CursorLoader(Context context, Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            this.context = context;
            this.uri = uri;
            this.projection = projection;
            this.selection = selection;
            this.selectionArgs = selectionArgs;
            this.sortOrder = sortOrder;
        }

        public Java.Lang.Object LoadInBackground()
        {
            return (Java.Lang.Object)context.ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);
        }
    }
}

namespace Android.Support.V4.App
{
    public partial class NotificationCompat : Java.Lang.Object
    {
        public partial class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }

            public Builder SetAutoCancel(bool autoCancel) { notification.AutoCancel = autoCancel; return this; }
            public Builder SetContentIntent(PendingIntent intent) { notification.ContentIntent = intent; return this; }
            public Builder SetContentTitle(string title) { notification.ContentTitle = title; return this; }
            public Builder SetContentText(string text) { notification.ContentText = text; return this; }
            public Builder SetSmallIcon(int icon) { notification.SmallIcon = icon; return this; }
            public Builder SetLargeIcon(Bitmap icon) { notification.LargeIcon = icon; return this; }
            public Builder SetUsesChronometer(bool b) { notification.UsesChronometer = b; return this; }
            public Builder SetPriority(int priority) { notification.Priority = priority; return this; }
            public Builder SetWhen(long when) { notification.When = when; return this; }

            public Builder AddAction(int icon, string title, PendingIntent intent)
            {
                notification.Actions.Add(new Notification.Action(icon, title, intent));
                return this;
            }

            /// <summary>
            /// Every call returns the same Notification object, so setters called after Build
            /// change notifications already built, unlike Android, which makes a new Notification
            /// on each Build.
            /// </summary>
            public Notification Build() => notification;
        }
    }

    // Builds the back stack an activity notification opens: the intents added, the last one on top.
    public sealed partial class TaskStackBuilder : Java.Lang.Object
    {
        readonly Context context;
        readonly List<Intent> intents = new List<Intent>();

        TaskStackBuilder(Context context) { this.context = context; }

        public static TaskStackBuilder Create(Context context) => new TaskStackBuilder(context);

        // No activity declares a parent here, so the parent stack adds nothing.
        public TaskStackBuilder AddParentStack(Java.Lang.Class sourceActivityClass) => this;

        public TaskStackBuilder AddNextIntent(Intent nextIntent)
        {
            intents.Add(nextIntent);
            return this;
        }

        public PendingIntent GetPendingIntent(int requestCode, int flags)
        {
            // An empty intent list is passed on unchecked here, unlike Android, which throws
            // IllegalStateException when no intent was added.
            return PendingIntent.GetActivities(context, requestCode, intents.ToArray(), (PendingIntentFlags)flags);
        }
    }
}

namespace Android.Support.V4.Util
{
    // A cache of at most MaxSize units (as SizeOf counts them) that drops the least recently used entries.
    public partial class LruCache : Java.Lang.Object
    {
        readonly LinkedList<KeyValuePair<Java.Lang.Object, Java.Lang.Object>> order = new LinkedList<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>();
        readonly Dictionary<Java.Lang.Object, LinkedListNode<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>> map = new Dictionary<Java.Lang.Object, LinkedListNode<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>>();
        int size;

        /// <summary>
        /// A maxSize of zero or less is accepted here, unlike Android, which throws
        /// IllegalArgumentException.
        /// </summary>
        public LruCache(int maxSize) { MaxSize = maxSize; }

        public int MaxSize { get; }

        public int Size() { lock (map) return size; }

        protected virtual int SizeOf(Java.Lang.Object key, Java.Lang.Object value) => 1;

        public Java.Lang.Object Get(Java.Lang.Object key)
        {
            lock (map)
            {
                if (!map.TryGetValue(key, out var node))
                    return null;
                order.Remove(node);
                order.AddFirst(node);
                return node.Value.Value;
            }
        }

        public Java.Lang.Object Put(Java.Lang.Object key, Java.Lang.Object value)
        {
            lock (map)
            {
                // A null value is stored here, and a null key gets the Dictionary's
                // ArgumentNullException, whereas Android throws NullPointerException for either.
                var previous = RemoveEntry(key);
                var node = order.AddFirst(new KeyValuePair<Java.Lang.Object, Java.Lang.Object>(key, value));
                map[key] = node;
                size += SizeOf(key, value);
                while (size > MaxSize && order.Count > 0)
                    RemoveEntry(order.Last.Value.Key);
                return previous;
            }
        }

        public Java.Lang.Object Remove(Java.Lang.Object key)
        {
            lock (map)
                return RemoveEntry(key);
        }

        public void EvictAll()
        {
            lock (map)
            {
                order.Clear();
                map.Clear();
                size = 0;
            }
        }

        Java.Lang.Object RemoveEntry(Java.Lang.Object key)
        {
            if (!map.TryGetValue(key, out var node))
                return null;
            map.Remove(key);
            order.Remove(node);
            size -= SizeOf(key, node.Value.Value);
            return node.Value.Value;
        }
    }
}
