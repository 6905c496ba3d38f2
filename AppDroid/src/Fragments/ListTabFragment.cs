using Android.OS;
using Android.Views;
using Android.Widget;
using Lib.Common;
using Lib.Droid.Permissions;
using System;

namespace App.Droid.Fragments
{
    /// <summary>
    /// A list tab of the main screen (recents, favorites, contacts), built like KeypadFragment: it
    /// asks for its permission when selected and rebuilds its list when the contacts provider has
    /// marked it stale.
    /// </summary>
    public abstract class ListTabFragment : ViewPagerFragment
    {
        protected ListView listView;
        IPermissionManager permissionManager;
        ISnackbarHelper snackbarHelper;

        protected ListTabFragment()
        {
        }

        protected ListTabFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The tab's slot in MainActivity.Fragments.</summary>
        protected abstract int Tab { get; }

        /// <summary>The permission the tab checks when it is selected.</summary>
        protected abstract string Permission { get; }

        /// <summary>The contacts provider's refresh flag of this list.</summary>
        protected abstract bool Stale { get; set; }

        /// <summary>Sets a new adapter on the list.</summary>
        protected abstract void Rebuild();

        protected abstract void OnItemClick(object sender, AdapterView.ItemClickEventArgs e);

        public override void OnRealAttach(Android.App.Activity activity)
        {
            base.OnRealAttach(activity);
            (activity as MainActivity).Fragments[Tab] = this;
            permissionManager = IoC.Current.Resolve<IPermissionManager>();
            snackbarHelper = IoC.Current.Resolve<ISnackbarHelper>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (currentView == null)
            {
                listView = new ListView(context);
                // The adapter is replaced on every refresh, so the handler looks it up when a row
                // is tapped.
                listView.ItemClick += OnItemClick;
                currentView = listView;
                Stale = true;
            }

            Refresh();
            return currentView;
        }

        public override void OnResume()
        {
            base.OnResume();
            Refresh();
        }

        void Refresh()
        {
            if (listView != null && Stale)
            {
                Stale = false;
                Rebuild();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // An empty result array means the request was interrupted, so it is not forwarded.
            if (grantResults.Length != 0)
            {
                permissionManager.PermissionsResult(this, permissions, grantResults);
            }
        }

        public override void SetActive()
        {
            base.SetActive();
            // A tab can be selected before the pager has attached it; the services come with the
            // attach.
            if (snackbarHelper != null)
            {
                snackbarHelper.HideSnackbar();
            }
            if (permissionManager != null)
            {
                permissionManager.PermissionCheck(this, Permission);
            }
            Refresh();
        }
    }
}
