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
    /// Contacts tab: all contacts under first-letter headers, filtered by the action bar search;
    /// tapping one calls its number, or offers a chooser when it has several. The list is rebuilt
    /// when AndroidContactsProvider.RefreshContacts has been set.
    /// </summary>
    public class ContactsFragment : ViewPagerFragment
    {
        ListView contactsListView;
        ContactListViewAdapter adapter;
        IPermissionManager permissionManager;
        ISnackbarHelper snackbarHelper;

        public ContactsFragment()
        {
            IsSearchable(true);
        }

        public ContactsFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            IsSearchable(true);
        }

        public override void OnRealAttach(Android.App.Activity activity)
        {
            base.OnRealAttach(activity);
            (activity as MainActivity).Fragments[3] = this;
            permissionManager = IoC.Current.Resolve<IPermissionManager>();
            snackbarHelper = IoC.Current.Resolve<ISnackbarHelper>();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (currentView == null)
            {
                contactsListView = new ListView(context);
                // The adapter is replaced on every refresh, so the handler looks it up when a row
                // is tapped.
                contactsListView.ItemClick += (sender, e) => adapter.OnContactItemClick(sender, e);
                currentView = contactsListView;
                AndroidContactsProvider.RefreshContacts = true;
            }

            RefreshContacts();
            return currentView;
        }

        public override void OnResume()
        {
            base.OnResume();
            RefreshContacts();
        }

        void RefreshContacts()
        {
            if (contactsListView != null && AndroidContactsProvider.RefreshContacts)
            {
                AndroidContactsProvider.RefreshContacts = false;
                adapter = new ContactListViewAdapter(context);
                contactsListView.Adapter = adapter;
            }
        }

        public override void SearchChanged(string text)
        {
            if (adapter != null)
            {
                adapter.SearchContacts(text);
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
            RefreshContacts();
        }
    }
}
