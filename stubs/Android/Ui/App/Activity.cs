// Stand-in for Android.App.Activity (the lifecycle the device drives, content view, options menu, keys, touches),
// the activity half of Android.Content.Context (StartActivity, Resources, Assets,
// GetString, CheckSelfPermission), the manifest attributes ([Activity], [IntentFilter], [MetaData]) and
// their enums in Android.Content.PM, and Android.Resource's framework ids.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Content
{
    public abstract partial class Context
    {
        public const string InputMethodService = "input_method";

        public virtual Resources Resources => Resources.Instance;

        public virtual AssetManager Assets => AssetManager.Instance;

        public string GetString(int resId)
        {
            return Resources.GetString(resId);
        }

        /// <summary>Starts an activity of the app, or hands the intent to the phone (a URL to open, a number to call).</summary>
        public virtual void StartActivity(Intent intent)
        {
            AndroidStub.Activities.Start(intent);
        }

        public void StartActivity(Type type)
        {
            StartActivity(new Intent(this, type));
        }

        public virtual Permission CheckSelfPermission(string permission)
        {
            return AndroidStub.Phone.HasPermission(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace Android.App
{
    public partial class Activity : ContextThemeWrapper
    {
        Window window;
        IMenu menu;

        public Activity()
        {
        }

        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        internal enum State { New, Created, Started, Resumed, Paused, Stopped, Destroyed }

        internal State LifeState { get; set; } = State.New;

        public Intent Intent { get; set; }

        public Application Application => AndroidStub.Activities.App;

        public virtual string Title { get; set; }

        public ScreenOrientation RequestedOrientation { get; set; }

        internal bool IsFinishing { get; private set; }

        public bool IsDestroyed => LifeState == State.Destroyed;

        internal Window Window => window ?? (window = new Window(this));

        /// <summary>The root of the content view (what SetContentView filled).</summary>
        internal ViewGroup Content => (ViewGroup)Window.DecorView;

        public View CurrentFocus => Window.CurrentFocus;

        public LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        /// <summary>The options menu, made on first display through OnCreateOptionsMenu.</summary>
        internal IMenu OptionsMenu => menu;

        public virtual void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Content, true);
        }

        public virtual void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
        }

        public View FindViewById(int id)
        {
            return Content.FindViewById(id);
        }

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Content.FindViewById(id);
        }

        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            // Every feature is reported as granted, even after content is set, unlike Android,
            // which returns whether the feature is supported and throws if content was already
            // added.
            return true;
        }

        /// <summary>
        /// Nothing is drawn for any value, unlike Android, which shows the progress on the title
        /// bar's progress feature.
        /// </summary>
        public void SetProgress(int progress)
        {
        }

        /// <summary>
        /// Both animation ids are ignored and no transition plays, unlike Android, which runs the
        /// given enter and exit animations.
        /// </summary>
        public virtual void OverridePendingTransition(int enterAnim, int exitAnim)
        {
        }

        public void RunOnUiThread(Action action)
        {
            if (AndroidStub.MainThread.IsMain)
            {
                action();
            }
            else
            {
                AndroidStub.MainThread.Post(action);
            }
        }

        public virtual void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                AndroidStub.MainThread.Post(AndroidStub.Activities.Settle);
            }
        }

        internal void CreateOptionsMenu()
        {
            if (menu == null && LifeState == State.Resumed)
            {
                var created = new AndroidStub.Menu(this);
                menu = created;
                if (!OnCreateOptionsMenu(created))
                {
                    created.Clear();
                }
            }
        }

        // The lifecycle: each base method tells the app's registered IActivityLifecycleCallbacks, as Android does.
        internal void Attach(Context application, Intent intent)
        {
            Intent = intent;
            AttachBaseContext(application);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            // Nothing checks that an override called this base method, unlike Android, which
            // throws SuperNotCalledException; the same holds for the other lifecycle methods here.
            AndroidStub.Activities.Tell(c => c.OnActivityCreated(this, savedInstanceState));
        }

        protected virtual void OnStart()
        {
            AndroidStub.Activities.Tell(c => c.OnActivityStarted(this));
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
            AndroidStub.Activities.Tell(c => c.OnActivityResumed(this));
        }

        protected virtual void OnPostResume()
        {
        }

        protected virtual void OnPause()
        {
            AndroidStub.Activities.Tell(c => c.OnActivityPaused(this));
        }

        protected virtual void OnStop()
        {
            AndroidStub.Activities.Tell(c => c.OnActivityStopped(this));
        }

        protected virtual void OnDestroy()
        {
            AndroidStub.Activities.Tell(c => c.OnActivityDestroyed(this));
        }

        protected virtual void OnSaveInstanceState(Bundle outState)
        {
            AndroidStub.Activities.Tell(c => c.OnActivitySaveInstanceState(this, outState));
        }

        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        public virtual bool OnOptionsItemSelected(IMenuItem item)
        {
            return false;
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            return false;
        }

        public virtual bool OnKeyUp(Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            return false;
        }

        /// <summary>A touch goes to the touched view; when no view takes it, to OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev)
        {
            if (ev.Target != null && ev.Target.DispatchTouchEvent(ev))
            {
                return true;
            }
            return OnTouchEvent(ev);
        }

        // What the device calls to move the activity through its states.
        internal void PerformCreate()
        {
            LifeState = State.Created;
            // The saved state is always null here, since the bundle filled in PerformStop is
            // dropped, and OnRestoreInstanceState is never called, unlike Android, which hands
            // saved state back when an activity is recreated.
            OnCreate(null);
        }

        internal void PerformStart()
        {
            if (LifeState == State.Stopped)
            {
                OnRestart();
            }
            OnStart();
            LifeState = State.Started;
        }

        internal void PerformResume()
        {
            OnResume();
            OnPostResume();
            LifeState = State.Resumed;
            AndroidStub.MainThread.Post(CreateOptionsMenu);
        }

        internal void PerformPause()
        {
            OnPause();
            LifeState = State.Paused;
        }

        internal void PerformStop()
        {
            OnSaveInstanceState(new Bundle());
            OnStop();
            LifeState = State.Stopped;
        }

        internal void PerformDestroy()
        {
            OnDestroy();
            LifeState = State.Destroyed;
        }

        internal void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed partial class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Label { get; set; }
        public string Name { get; set; }
        public string Theme { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed partial class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string Value { get; set; }
    }
}

namespace Android.Content
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 128, KeyboardHidden = 32, Keyboard = 16, ScreenSize = 1024, Locale = 4, UiMode = 512 }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, Sensor = 4, Nosensor = 5 }
}

namespace Android
{
    /// <summary>The framework's own resource ids.</summary>
    public sealed partial class Resource
    {
        public sealed partial class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
        }
    }
}
