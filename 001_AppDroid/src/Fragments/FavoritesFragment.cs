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
    /// Favorites tab: the starred contacts; tapping one calls its number, or offers a chooser when
    /// it has several. The list is rebuilt when AndroidContactsProvider.RefreshFavorites has been
    /// set.
    /// </summary>
    public class FavoritesFragment : ViewPagerFragment
    {
        ListView favoritesListView;
        ContactListViewAdapter adapter;
        IPermissionManager permissionManager;
        ISnackbarHelper snackbarHelper;

        public FavoritesFragment()
        {
        }

        public FavoritesFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnRealAttach(Android.App.Activity activity)
        {
            base.OnRealAttach(activity);
            (activity as MainActivity).Fragments[2] = this;
            permissionManager = IoC.Current.Resolve<IPermissionManager>();
            snackbarHelper = IoC.Current.Resolve<ISnackbarHelper>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (currentView == null)
            {
                favoritesListView = new ListView(context);
                // The adapter is replaced on every refresh, so the handler looks it up when a row
                // is tapped.
                favoritesListView.ItemClick += (sender, e) => adapter.OnContactItemClick(sender, e);
                currentView = favoritesListView;
                AndroidContactsProvider.RefreshFavorites = true;
            }

            RefreshFavorites();
            return currentView;
        }

        public override void OnResume()
        {
            base.OnResume();
            RefreshFavorites();
        }

        void RefreshFavorites()
        {
            if (favoritesListView != null && AndroidContactsProvider.RefreshFavorites)
            {
                AndroidContactsProvider.RefreshFavorites = false;
                adapter = new ContactListViewAdapter(context, true);
                favoritesListView.Adapter = adapter;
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
                permissionManager.PermissionCheck(this, Android.Manifest.Permission.ReadContacts);
            }
            RefreshFavorites();
        }
    }
}
