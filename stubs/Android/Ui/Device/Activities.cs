// Stand-in for Android's activity manager: the app's back stack, starting activities from intents (flags, launch
// modes), moving each activity through its lifecycle, the UiHidden trim-memory signal, intents handed to the
// phone ("opened: URL"), the permission prompt, and the main thread helpers the UI half uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace AndroidStub
{
    /// <summary>The app's main (UI) thread: core's main looper.</summary>
    public static class MainThread
    {
        public static bool IsMain => Looper.MainLooper.IsCurrentThread;

        public static void Post(Action action, long delayMillis = 0)
        {
            Looper.MainLooper.Enqueue(action, delayMillis, null);
        }

        /// <summary>Runs the action on the main thread and waits for it.</summary>
        public static void Run(Action action)
        {
            Looper.MainLooper.Send(action);
        }

        /// <summary>Web pages loading (their requests run without a thread of their own).</summary>
        internal static int Loading;

        /// <summary>Thread-pool threads the host (e.g. a test runner) kept at work before the app booted: not the app's.</summary>
        internal static int HostBusy;

        /// <summary>Thread-pool threads at work (the app's requests and polls run on them), besides the caller and the host's,
        /// and the work queued for a thread: under load the pool starts it late.</summary>
        internal static int Busy()
        {
            ThreadPool.GetMaxThreads(out var max, out _);
            ThreadPool.GetAvailableThreads(out var available, out _);
            return max - available - HostBusy - (Thread.CurrentThread.IsThreadPoolThread ? 1 : 0) + (int)ThreadPool.PendingWorkItemCount;
        }

        /// <summary>Waits until the app has been quiet for a spell: nothing run on the main thread, no thread-pool work,
        /// no page loading; or until the limit.</summary>
        public static void WaitIdle(int quietMillis = 300, int limitMillis = 15000)
        {
            var end = Environment.TickCount64 + limitMillis;
            long quietSince = Environment.TickCount64;
            long seen = Looper.MainLooper.Processed;
            while (Environment.TickCount64 < end)
            {
                Looper.MainLooper.WaitIdle((int)Math.Max(1, end - Environment.TickCount64));
                long processed = Looper.MainLooper.Processed;
                if (processed != seen || Busy() > 0 || Volatile.Read(ref Loading) > 0)
                {
                    seen = processed;
                    quietSince = Environment.TickCount64;
                }
                else if (Environment.TickCount64 - quietSince >= quietMillis)
                {
                    return;
                }
                Thread.Sleep(20);
            }
        }
    }

    /// <summary>The app's activities (bottom to top) and what the device shows of them.</summary>
    public static class Activities
    {
        internal static readonly List<Activity> Stack = new List<Activity>();
        static int pendingStarts;
        static bool visible;

        public static Application App { get; internal set; }

        public static System.Reflection.Assembly AppAssembly { get; internal set; }

        /// <summary>The app's label ([Application(Label)]), each activity's title unless it has its own.</summary>
        internal static string AppLabel { get; set; }

        /// <summary>The app's theme ([Application(Theme)]), each activity's unless it names its own.</summary>
        internal static string AppTheme { get; set; }

        internal static string ThemeOf(Type type)
        {
            return type.GetCustomAttribute<ActivityAttribute>()?.Theme ?? AppTheme;
        }

        /// <summary>Whether the app is in front (false after `background` or the home screen).</summary>
        internal static bool Foreground { get; set; } = true;

        /// <summary>The activity on screen (null on the home screen).</summary>
        public static Activity Top => Foreground ? Stack.LastOrDefault(a => !a.IsFinishing) : null;

        internal static void Tell(Action<Application.IActivityLifecycleCallbacks> call)
        {
            App?.TellActivityCallbacks(call);
        }

        /// <summary>Finds an activity class of the app by its type name, simple name or [Activity(Name)].</summary>
        public static Type Find(string name)
        {
            var types = AppAssembly == null ? Type.EmptyTypes : AppAssembly.GetTypes().Where(t => typeof(Activity).IsAssignableFrom(t) && !t.IsAbstract).ToArray();
            return types.FirstOrDefault(t => t.FullName == name)
                ?? types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.Name == name)
                ?? types.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static void Start(Intent intent)
        {
            var type = intent.Component?.Type ?? (intent.Component != null ? Find(intent.Component.ClassName) : null);
            if (type == null)
            {
                MainThread.Post(() => Hand(intent));
                return;
            }
            Interlocked.Increment(ref pendingStarts);
            MainThread.Post(() =>
            {
                try
                {
                    Launch(type, new Intent(intent));
                }
                finally
                {
                    Interlocked.Decrement(ref pendingStarts);
                    Settle();
                }
            });
        }

        /// <summary>An intent for another app: the home screen, or a URL or number the phone opens.</summary>
        static void Hand(Intent intent)
        {
            if (intent.Action == Intent.ActionMain && intent.HasCategory(Intent.CategoryHome))
            {
                Foreground = false;
                Settle();
                return;
            }
            if (intent.DataString != null)
            {
                Phone.Open(intent.DataString);
                Screen.Note("opened: " + intent.DataString);
            }
        }

        static void Launch(Type type, Intent intent)
        {
            var attribute = type.GetCustomAttribute<ActivityAttribute>() ?? new ActivityAttribute();
            var flags = intent.Flags;
            var existing = Stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            Foreground = true;
            if (flags.HasFlag(ActivityFlags.NewTask) && flags.HasFlag(ActivityFlags.ClearTask))
            {
                Stack.ForEach(a => a.Finish());
                existing = null;
            }
            bool singleTop = flags.HasFlag(ActivityFlags.SingleTop) || attribute.LaunchMode == LaunchMode.SingleTop;
            if (existing != null && (flags.HasFlag(ActivityFlags.ClearTop) || attribute.LaunchMode == LaunchMode.SingleTask || attribute.LaunchMode == LaunchMode.SingleInstance))
            {
                Stack.Skip(Stack.IndexOf(existing) + 1).ToList().ForEach(a => a.Finish());
                if (singleTop || attribute.LaunchMode != LaunchMode.Multiple)
                {
                    existing.PerformNewIntent(intent);
                    return;
                }
                existing.Finish();
            }
            else if (existing != null && flags.HasFlag(ActivityFlags.ReorderToFront))
            {
                Stack.Remove(existing);
                Stack.Add(existing);
                existing.PerformNewIntent(intent);
                return;
            }
            else if (existing != null && singleTop && existing == Stack.LastOrDefault(a => !a.IsFinishing))
            {
                existing.PerformNewIntent(intent);
                return;
            }
            foreach (var shown in Stack.Where(a => a.LifeState == Activity.State.Resumed))
            {
                shown.PerformPause();
            }
            var activity = (Activity)Activator.CreateInstance(type, true);
            activity.Title = attribute.Label ?? AppLabel;
            activity.Attach(App, intent);
            Stack.Add(activity);
            activity.PerformCreate();
        }

        /// <summary>A new boot: the activities of an earlier one end, and what they showed goes.</summary>
        internal static void Reset()
        {
            Foreground = false;
            Stack.ForEach(a => a.Finish());
            Settle();
            Stack.Clear();
            Dialogs.Shown.Clear();
            Dialogs.Bars.Clear();
            PermissionPrompt.Reset();
            Screen.TakeNotes();
            Foreground = true;
            visible = false;
        }

        /// <summary>Brings every activity to the state it should be in: the top one resumed, the others stopped, the
        /// finishing ones destroyed (after the next one came back).</summary>
        public static void Settle()
        {
            if (!MainThread.IsMain)
            {
                MainThread.Post(Settle);
                return;
            }
            var top = Top;
            foreach (var shown in Stack.Where(a => a != top && a.LifeState == Activity.State.Resumed).ToList())
            {
                shown.PerformPause();
            }
            if (top != null && top.LifeState != Activity.State.Resumed)
            {
                if (top.LifeState != Activity.State.Started && top.LifeState != Activity.State.Paused)
                {
                    top.PerformStart();
                }
                top.PerformResume();
            }
            foreach (var other in Stack.Where(a => a != top).Reverse().ToList())
            {
                if (other.LifeState == Activity.State.Started || other.LifeState == Activity.State.Paused)
                {
                    other.PerformStop();
                }
                if (other.IsFinishing)
                {
                    Stack.Remove(other);
                    Dialogs.Closed(other);
                    if (other.LifeState != Activity.State.Destroyed)
                    {
                        other.PerformDestroy();
                    }
                }
            }
            bool nowVisible = Top != null;
            if (visible && !nowVisible && pendingStarts == 0)
            {
                App?.TellComponentCallbacks(TrimMemory.UiHidden);
            }
            visible = nowVisible || (visible && pendingStarts > 0);
        }
    }

    /// <summary>The system's permission prompt: one permission at a time, answered with `allow` or `deny`.</summary>
    public static class PermissionPrompt
    {
        sealed class Request
        {
            public string[] Permissions;
            public Permission[] Results;
            public int Next;
            public Action<Permission[]> Done;
        }

        static readonly List<Request> requests = new List<Request>();
        static readonly HashSet<string> denied = new HashSet<string>();

        /// <summary>The permission being asked for (null when no prompt is shown).</summary>
        public static string Asking => requests.Count == 0 ? null : requests[0].Permissions[requests[0].Next];

        internal static void Ask(string[] permissions, Action<Permission[]> done)
        {
            MainThread.Post(() =>
            {
                var request = new Request { Permissions = permissions, Results = new Permission[permissions.Length], Done = done };
                requests.Add(request);
                if (requests.Count == 1)
                {
                    Advance();
                }
            });
        }

        /// <summary>Skips what is granted already; when nothing is left to ask, tells the asker and the activity resumes.</summary>
        static void Advance()
        {
            while (requests.Count > 0)
            {
                var request = requests[0];
                while (request.Next < request.Permissions.Length && Phone.HasPermission(request.Permissions[request.Next]))
                {
                    request.Results[request.Next++] = Permission.Granted;
                }
                if (request.Next < request.Permissions.Length)
                {
                    // The prompt is an activity of the system's: the app's activity under it pauses until it goes.
                    if (Activities.Top?.LifeState == Activity.State.Resumed)
                    {
                        Activities.Top.PerformPause();
                    }
                    return;
                }
                requests.RemoveAt(0);
                request.Done(request.Results);
            }
            Activities.Settle();
        }

        internal static void Reset()
        {
            requests.Clear();
            denied.Clear();
        }

        /// <summary>The user's answer to the prompt on screen; false when none is shown.</summary>
        public static bool Answer(bool allow)
        {
            if (Asking == null)
            {
                return false;
            }
            var request = requests[0];
            var permission = request.Permissions[request.Next];
            if (allow)
            {
                Phone.Grant(permission);
            }
            else
            {
                denied.Add(permission);
            }
            request.Results[request.Next++] = allow ? Permission.Granted : Permission.Denied;
            Advance();
            return true;
        }

        /// <summary>True once the user has denied the permission (and it is still not granted).</summary>
        internal static bool ShouldShowRationale(string permission)
        {
            return denied.Contains(permission) && !Phone.HasPermission(permission);
        }
    }
}
