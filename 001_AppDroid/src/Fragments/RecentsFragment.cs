using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Adapters;
using Lib.Common;
using Lib.Droid;
using Lib.Droid.Permissions;
using System;

namespace App.Droid.Fragments
{
    /// <summary>
    /// Recent calls tab: the call log, newest first; tapping a row calls the number back. The list
    /// is rebuilt when AndroidContactsProvider.RefreshRecents has been set.
    /// </summary>
    public class RecentsFragment : ViewPagerFragment
    {
        ListView recentsListView;
        RecentListViewAdapter adapter;
        IPermissionManager permissionManager;
        ISnackbarHelper snackbarHelper;

        public RecentsFragment()
        {
        }

        public RecentsFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnRealAttach(Android.App.Activity activity)
        {
            base.OnRealAttach(activity);
            (activity as MainActivity).Fragments[1] = this;
            permissionManager = IoC.Current.Resolve<IPermissionManager>();
            snackbarHelper = IoC.Current.Resolve<ISnackbarHelper>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (currentView == null)
            {
                recentsListView = new ListView(context);
                // The adapter is replaced on every refresh, so the handler looks it up when a row
                // is tapped.
                recentsListView.ItemClick += (sender, e) => adapter.OnRecentItemClick(sender, e);
                currentView = recentsListView;
                AndroidContactsProvider.RefreshRecents = true;
            }

            RefreshRecents();
            return currentView;
        }

        public override void OnResume()
        {
            base.OnResume();
            RefreshRecents();
        }

        void RefreshRecents()
        {
            if (recentsListView != null && AndroidContactsProvider.RefreshRecents)
            {
                AndroidContactsProvider.RefreshRecents = false;
                adapter = new RecentListViewAdapter(context);
                recentsListView.Adapter = adapter;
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
                permissionManager.PermissionCheck(this, Android.Manifest.Permission.WriteCallLog);
            }
            RefreshRecents();
        }
    }
}
