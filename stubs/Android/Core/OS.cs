// Stand-in for Android.OS: Looper (one main thread running a message queue, started lazily), Handler,
// Bundle, Build, IBinder/Binder, PowerManager and its wake locks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
    public sealed partial class Looper : Java.Lang.Object
    {
        sealed class Message
        {
            public Action Action;
            public long Due;
            public long Sequence;
            public object Token;
        }

        static readonly object mainGate = new object();
        static Looper main;
        [ThreadStatic] static Looper current;

        readonly List<Message> queue = new List<Message>();
        long sequence;
        bool running;

        Looper(Thread thread) { Thread = thread; }

        public Thread Thread { get; private set; }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        // The number of messages ever posted to this looper (the device tells from it when the app has gone quiet).
        internal long Processed
        {
            get { lock (queue) return sequence; }
        }

        // An exception a posted action let escape (the app would crash); when nothing listens it is written to stderr.
        public static event Action<Exception> UncaughtException;

        // The app's main (UI) thread: created and started on first use, runs until the process ends.
        public static Looper MainLooper
        {
            // Unlike Android, where the main looper runs on the thread the process starts on, this
            // stub makes a new background thread named "main" the first time this property is read
            // and runs the queue there.
            get
            {
                lock (mainGate)
                {
                    if (main == null)
                    {
                        var looper = new Looper(null);
                        var thread = new Thread(looper.Loop) { IsBackground = true, Name = "main" };
                        looper.Thread = thread;
                        main = looper;
                        thread.Start();
                    }
                    return main;
                }
            }
        }

        public static Looper MyLooper() => current;

        /// <summary>
        /// In this stub only the main looper ever runs its queue, so actions posted to a looper
        /// created here never run; Android runs them once Looper.Loop is called on that thread.
        /// </summary>
        public static void Prepare()
        {
            if (current != null)
                throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
            current = new Looper(Thread.CurrentThread);
        }

        static long Now => Environment.TickCount64;

        internal void Enqueue(Action action, long delayMillis, object token)
        {
            lock (queue)
            {
                queue.Add(new Message { Action = action, Due = Now + Math.Max(0, delayMillis), Sequence = sequence++, Token = token });
                Monitor.PulseAll(queue);
            }
        }

        internal void Remove(object token, Action action)
        {
            lock (queue)
                queue.RemoveAll(m => (token == null || m.Token == token) && (action == null || m.Action == action));
        }

        // Runs the action on this looper's thread (at once when already on it).
        public void Post(Action action) => Enqueue(action, 0, null);

        // Runs the action on this looper's thread and waits for it; its exception is thrown to the caller.
        public void Send(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, 0, null);
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        // Waits until no message is due and none is running (delayed ones may still wait). False on timeout.
        public bool WaitIdle(int timeoutMillis = 10000)
        {
            var end = Now + timeoutMillis;
            lock (queue)
            {
                while (running || queue.Any(m => m.Due <= Now))
                {
                    var left = end - Now;
                    if (left <= 0)
                        return false;
                    Monitor.Wait(queue, (int)Math.Min(left, 50));
                }
                return true;
            }
        }

        void Loop()
        {
            current = this;
            while (true)
            {
                Message next;
                lock (queue)
                {
                    running = false;
                    Monitor.PulseAll(queue);
                    while (true)
                    {
                        next = queue.OrderBy(m => m.Due).ThenBy(m => m.Sequence).FirstOrDefault();
                        if (next != null && next.Due <= Now)
                            break;
                        Monitor.Wait(queue, next == null ? Timeout.Infinite : (int)Math.Max(1, next.Due - Now));
                    }
                    queue.Remove(next);
                    running = true;
                }
                try
                {
                    next.Action();
                }
                catch (Exception e)
                {
                    var handlers = UncaughtException;
                    if (handlers != null)
                        handlers(e);
                    else
                        Console.Error.WriteLine("Uncaught exception on the main thread: " + e);
                }
            }
        }
    }

    public partial class Handler : Java.Lang.Object
    {
        public Handler() : this(Looper.MyLooper() ?? throw new Java.Lang.RuntimeException("Can't create handler inside thread that has not called Looper.prepare()"))
        {
        }

        public Handler(Looper looper) { Looper = looper; }

        public Looper Looper { get; }

        public bool Post(Action action)
        {
            Looper.Enqueue(action, 0, this);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.Enqueue(action, delayMillis, this);
            return true;
        }

        public void RemoveCallbacks(Action action) => Looper.Remove(this, action);

        /// <summary>
        /// The token argument is ignored in this stub, so every pending action of this handler is
        /// removed; Android removes only those whose token equals the argument, and removes
        /// everything only when it is null.
        /// </summary>
        public void RemoveCallbacksAndMessages(Java.Lang.Object token) => Looper.Remove(this, null);
    }

    public sealed partial class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Bundle() { }

        public Bundle(Bundle b) { PutAll(b); }

        internal void Put(string key, object value)
        {
            lock (values)
                values[key] = value;
        }

        T Get<T>(string key, T defaultValue)
        {
            lock (values)
                return values.TryGetValue(key, out var v) && v is T t ? t : defaultValue;
        }

        public void PutAll(Bundle bundle)
        {
            lock (bundle.values)
                foreach (var kv in bundle.values)
                    Put(kv.Key, kv.Value);
        }

        public bool ContainsKey(string key)
        {
            lock (values)
                return values.ContainsKey(key);
        }

        public ICollection<string> KeySet()
        {
            lock (values)
                return values.Keys.ToList();
        }

        public void Remove(string key)
        {
            lock (values)
                values.Remove(key);
        }

        public int Size()
        {
            lock (values)
                return values.Count;
        }

        public object Get(string key) => Get<object>(key, null);
        public void PutString(string key, string value) => Put(key, value);
        public string GetString(string key) => Get<string>(key, null);
        public void PutInt(string key, int value) => Put(key, value);
        public int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public void PutLong(string key, long value) => Put(key, value);
        public long GetLong(string key, long defaultValue = 0) => Get(key, defaultValue);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public bool GetBoolean(string key, bool defaultValue = false) => Get(key, defaultValue);
        public void PutSerializable(string key, Java.IO.ISerializable value) => Put(key, value);
        public Java.IO.ISerializable GetSerializable(string key) => Get<Java.IO.ISerializable>(key, null);

        public override string ToString()
        {
            lock (values)
                return "Bundle[{" + string.Join(", ", values.Select(kv => kv.Key + "=" + kv.Value)) + "}]";
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
    }

    // The device's make and Android version, from the "device" section of the data file.
    public static partial class Build
    {
        public static string Brand => AndroidStub.Phone.Brand;

        public static string Model => AndroidStub.Phone.Model;

        /// <summary>
        /// This stub gives the brand as the manufacturer, while Android's Build.MANUFACTURER is a
        /// separate value that can differ from Build.BRAND.
        /// </summary>
        public static string Manufacturer => AndroidStub.Phone.Brand;

        public static partial class VERSION
        {
            public static string Release => AndroidStub.Phone.Release;

            public static BuildVersionCodes SdkInt => (BuildVersionCodes)AndroidStub.Phone.SdkInt;

            public static int Sdk => AndroidStub.Phone.SdkInt;
        }
    }

    public interface IBinder : IJavaObject
    {
    }

    public partial class Binder : Java.Lang.Object, IBinder
    {
    }

    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1,
        ScreenDim = 6,
        ScreenBright = 10,
        Full = 26,
        ProximityScreenOff = 32,
        AcquireCausesWakeup = 268435456,
        OnAfterRelease = 536870912,
    }

    public partial class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock(levelAndFlags, tag);

        public bool IsScreenOn => AndroidStub.Phone.ScreenOn;

        // A wake lock; a held ProximityScreenOff lock turns the screen off while the proximity sensor reads near.
        public partial class WakeLock : Java.Lang.Object
        {
            int count;

            internal WakeLock(WakeLockFlags flags, string tag)
            {
                Flags = flags;
                Tag = tag;
            }

            public WakeLockFlags Flags { get; }

            public string Tag { get; }

            public bool IsHeld => count > 0;

            public void Acquire()
            {
                count++;
                AndroidStub.Phone.WakeLockChanged(this);
            }

            public void Release()
            {
                if (count == 0)
                    throw new Java.Lang.RuntimeException("WakeLock under-locked " + Tag);
                count--;
                AndroidStub.Phone.WakeLockChanged(this);
            }
        }
    }
}
