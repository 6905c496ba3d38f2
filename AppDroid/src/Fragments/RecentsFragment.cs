using Android.Widget;
using App.Droid.Adapters;
using Lib.Droid;
using System;

namespace App.Droid.Fragments
{
    /// <summary>
    /// Recent calls tab: the call log, newest first; tapping a row calls the number back. The list
    /// is rebuilt when AndroidContactsProvider.RefreshRecents has been set.
    /// </summary>
    public class RecentsFragment : ListTabFragment
    {
        RecentListViewAdapter adapter;

        public RecentsFragment()
        {
        }

        public RecentsFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override int Tab => 1;

        protected override string Permission => Android.Manifest.Permission.WriteCallLog;

        protected override bool Stale
        {
            get { return AndroidContactsProvider.RefreshRecents; }
            set { AndroidContactsProvider.RefreshRecents = value; }
        }

        protected override void Rebuild()
        {
            adapter = new RecentListViewAdapter(context);
            listView.Adapter = adapter;
        }

        protected override void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            adapter.OnRecentItemClick(sender, e);
        }
    }
}
