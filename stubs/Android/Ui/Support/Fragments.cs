// Stand-in for the support libraries' screens: Android.Support.V4.App (Fragment with its lifecycle following its
// activity, FragmentManager, FragmentActivity, FragmentPagerAdapter, ActivityCompat), Android.Support.V4.View
// (PagerAdapter, ViewPager), Android.Support.V7.App (AppCompatActivity, ActionBar, AlertDialog) and
// Android.Support.Design.Widget (TabLayout).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    public partial class Fragment : Java.Lang.Object
    {
        internal enum State { New, Created, Started, Resumed }

        internal State LifeState { get; set; } = State.New;

        public Fragment()
        {
        }

        public Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Activity Activity { get; private set; }

        public Context Context => Activity;

        public Android.Views.View View { get; private set; }

        /// <summary>
        /// Falls back to Resources.Instance when the fragment is not attached, where the real
        /// Fragment throws IllegalStateException.
        /// </summary>
        public Resources Resources => Activity?.Resources ?? Resources.Instance;

        /// <summary>
        /// Only stored: nothing here reads it, while the real flag keeps the fragment across
        /// configuration changes.
        /// </summary>
        public bool RetainInstance { get; set; }

        public virtual void OnAttach(Activity activity)
        {
        }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return null;
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnPause()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Asks even when no activity is attached, where the real Fragment throws
            // IllegalStateException.
            AndroidStub.PermissionPrompt.Ask(permissions, results => OnRequestPermissionsResult(requestCode, permissions, results));
        }

        public bool ShouldShowRequestPermissionRationale(string permission)
        {
            return AndroidStub.PermissionPrompt.ShouldShowRationale(permission);
        }

        /// <summary>Attaches the fragment to its activity and makes its view inside the container.</summary>
        internal void Add(Activity activity, ViewGroup container)
        {
            Activity = activity;
            OnAttach(activity);
            // savedInstanceState is always null here, and OnActivityCreated and OnViewCreated,
            // which the real lifecycle calls after OnCreateView, are never called.
            OnCreate(null);
            LifeState = State.Created;
            View = OnCreateView(LayoutInflater.From(activity), container, null);
        }

        /// <summary>Moves the fragment up or down to its activity's state.</summary>
        internal void MoveTo(State target)
        {
            if (LifeState == State.New)
            {
                return;
            }
            if (target >= State.Started && LifeState < State.Started)
            {
                OnStart();
                LifeState = State.Started;
            }
            if (target == State.Resumed && LifeState < State.Resumed)
            {
                OnResume();
                LifeState = State.Resumed;
            }
            if (target < State.Resumed && LifeState == State.Resumed)
            {
                OnPause();
                LifeState = State.Started;
            }
            if (target < State.Started && LifeState == State.Started)
            {
                OnStop();
                LifeState = State.Created;
            }
        }

        internal void Destroy()
        {
            MoveTo(State.Created);
            if (LifeState != State.New)
            {
                // Only OnDestroy runs: the real lifecycle also calls OnDestroyView before it and
                // OnDetach after it, and detaches the activity; here Activity and View stay set.
                OnDestroy();
                LifeState = State.New;
            }
        }
    }

    /// <summary>The fragments of one activity; they follow its lifecycle.</summary>
    public partial class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity activity;
        internal readonly List<Fragment> Fragments = new List<Fragment>();

        internal FragmentManager(FragmentActivity activity)
        {
            this.activity = activity;
        }

        internal void Add(Fragment fragment, ViewGroup container)
        {
            if (!Fragments.Contains(fragment))
            {
                Fragments.Add(fragment);
                fragment.Add(activity, container);
                fragment.MoveTo(activity.FragmentState);
            }
        }

        internal void Dispatch(Fragment.State state)
        {
            foreach (var fragment in Fragments.ToList())
            {
                fragment.MoveTo(state);
            }
        }

        internal void DestroyAll()
        {
            foreach (var fragment in Fragments.ToList())
            {
                fragment.Destroy();
            }
        }
    }

    public partial class FragmentActivity : Activity
    {
        FragmentManager fragments;

        public FragmentActivity()
        {
        }

        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public FragmentManager SupportFragmentManager => fragments ?? (fragments = new FragmentManager(this));

        internal Fragment.State FragmentState { get; private set; } = Fragment.State.Created;

        void Dispatch(Fragment.State state)
        {
            FragmentState = state;
            SupportFragmentManager.Dispatch(state);
        }

        protected override void OnStart()
        {
            base.OnStart();
            Dispatch(Fragment.State.Started);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            Dispatch(Fragment.State.Resumed);
        }

        protected override void OnPause()
        {
            Dispatch(Fragment.State.Started);
            base.OnPause();
        }

        protected override void OnStop()
        {
            Dispatch(Fragment.State.Created);
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            SupportFragmentManager.DestroyAll();
            base.OnDestroy();
        }
    }

    public abstract partial class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        readonly FragmentManager manager;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            manager = fm;
        }

        public abstract Fragment GetItem(int position);

        internal override Android.Views.View Instantiate(ViewGroup container, int position)
        {
            var fragment = GetItem(position);
            manager.Add(fragment, container);
            return fragment.View;
        }
    }

}

namespace Android.Support.V4.View
{
    public abstract partial class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        /// <summary>Makes the page's view (a fragment's view for fragment adapters).</summary>
        internal abstract Android.Views.View Instantiate(ViewGroup container, int position);
    }

    /// <summary>Pages side by side: the current one is shown; it and its neighbours are made, as a phone does.</summary>
    public partial class ViewPager : ViewGroup
    {
        PagerAdapter adapter;
        int current;
        readonly Dictionary<int, Android.Views.View> pages = new Dictionary<int, Android.Views.View>();

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public partial class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        /// <summary>Pages kept made on each side of the current one.</summary>
        const int OffscreenPageLimit = 1;

        public PagerAdapter Adapter
        {
            get => adapter;
            set
            {
                // The current position and the pages already made are kept across adapter changes,
                // whereas the real ViewPager destroys the old pages and goes back to item 0.
                adapter = value;
                AdapterChanged?.Invoke();
                Post(Populate);
            }
        }

        internal event Action AdapterChanged;

        internal int CurrentItem
        {
            get => current;
            set => SetCurrentItem(value);
        }

        void SetCurrentItem(int item)
        {
            // An out-of-range item is ignored here; the real ViewPager clamps it to the first or
            // last page.
            if (adapter == null || item < 0 || item >= adapter.Count || item == current)
            {
                return;
            }
            current = item;
            Populate();
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
        }

        /// <summary>The page on screen.</summary>
        internal Android.Views.View CurrentPage => pages.TryGetValue(current, out var page) ? page : null;

        void Populate()
        {
            if (adapter == null)
            {
                return;
            }
            // Pages that fall out of range are never destroyed, unlike the real ViewPager, which
            // destroys items beyond the offscreen limit.
            for (int i = Math.Max(0, current - OffscreenPageLimit); i <= Math.Min(adapter.Count - 1, current + OffscreenPageLimit); i++)
            {
                if (!pages.ContainsKey(i))
                {
                    var page = adapter.Instantiate(this, i);
                    pages[i] = page;
                    if (page != null && page.ParentGroup != this)
                    {
                        AddView(page);
                    }
                }
            }
        }
    }
}

namespace Android.Support.Design.Widget
{
    /// <summary>Tabs over a ViewPager: one per page; selecting a tab turns the pager to its page.</summary>
    public partial class TabLayout : FrameLayout
    {
        readonly List<Tab> tabs = new List<Tab>();
        Android.Support.V4.View.ViewPager pager;

        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public int TabCount => tabs.Count;

        int SelectedTabPosition => pager?.CurrentItem ?? 0;

        public Tab GetTabAt(int index)
        {
            return index >= 0 && index < tabs.Count ? tabs[index] : null;
        }

        public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager)
        {
            // Tabs get no text here, unlike the real TabLayout, which titles each one from the
            // adapter's page title; a null pager throws instead of unlinking the tabs.
            pager = viewPager;
            Build();
            viewPager.AdapterChanged += Build;
        }

        void Build()
        {
            RemoveAllViews();
            tabs.Clear();
            for (int i = 0; i < (pager.Adapter?.Count ?? 0); i++)
            {
                tabs.Add(new Tab(this, i));
            }
        }

        internal void Select(int position)
        {
            if (pager != null)
            {
                pager.CurrentItem = position;
            }
        }

        public sealed partial class Tab : Java.Lang.Object
        {
            readonly TabLayout parent;

            internal Tab(TabLayout parent, int position)
            {
                this.parent = parent;
                Position = position;
            }

            public int Position { get; }

            public Android.Views.View CustomView { get; private set; }

            public bool IsSelected => parent.SelectedTabPosition == Position;

            public Tab SetCustomView(Android.Views.View view)
            {
                if (CustomView != null)
                {
                    parent.RemoveView(CustomView);
                }
                CustomView = view;
                parent.AddView(view);
                return this;
            }

            public void Select()
            {
                parent.Select(Position);
            }
        }
    }
}

namespace Android.Support.V7.App
{
    public partial class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        ActionBar actionBar;

        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The action bar, when the activity's theme (or the app's) has one.</summary>
        public ActionBar SupportActionBar
        {
            get
            {
                if (actionBar == null && AndroidStub.ResourceTable.HasActionBar(AndroidStub.Activities.ThemeOf(GetType())))
                {
                    actionBar = new ActionBar(this);
                }
                return actionBar;
            }
        }
    }

    public partial class ActionBar : Java.Lang.Object
    {
        readonly Activity activity;

        internal ActionBar(Activity activity)
        {
            this.activity = activity;
        }

        internal string Title => activity.Title;

        internal bool DisplayShowTitle { get; private set; } = true;

        internal bool DisplayHomeAsUp { get; private set; }

        Drawable background;
        Drawable logo;

        public void SetLogo(int resId)
        {
            // The logo is only stored; no code here reads it, nor the background set below.
            logo = activity.Resources.GetDrawable(resId);
        }

        /// <summary>
        /// Ignored here; the real ActionBar turns logo display on or off with it.
        /// </summary>
        public void SetDisplayUseLogoEnabled(bool useLogo)
        {
        }

        /// <summary>
        /// Ignored here as well; the real ActionBar shows or hides its home element with it.
        /// </summary>
        public void SetDisplayShowHomeEnabled(bool showHome)
        {
        }

        public void SetDisplayShowTitleEnabled(bool showTitle)
        {
            DisplayShowTitle = showTitle;
        }

        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
        {
            DisplayHomeAsUp = showHomeAsUp;
        }

        public void SetBackgroundDrawable(Drawable d)
        {
            background = d;
        }
    }
}

namespace Android.Support.V7.AppCompat
{
    /// <summary>The support library's own resources (the app names its ids through its own Resource class).</summary>
    public sealed partial class Resource
    {
    }
}
