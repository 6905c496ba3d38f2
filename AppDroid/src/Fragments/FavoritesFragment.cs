using Android.Widget;
using App.Droid.Adapters;
using Lib.Droid;
using System;

namespace App.Droid.Fragments
{
    /// <summary>
    /// Favorites tab: the starred contacts; tapping one calls its number, or offers a chooser when
    /// it has several. The list is rebuilt when AndroidContactsProvider.RefreshFavorites has been
    /// set.
    /// </summary>
    public class FavoritesFragment : ListTabFragment
    {
        ContactListViewAdapter adapter;

        public FavoritesFragment()
        {
        }

        public FavoritesFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override int Tab => 2;

        protected override string Permission => Android.Manifest.Permission.ReadContacts;

        protected override bool Stale
        {
            get { return AndroidContactsProvider.RefreshFavorites; }
            set { AndroidContactsProvider.RefreshFavorites = value; }
        }

        protected override void Rebuild()
        {
            adapter = new ContactListViewAdapter(context, true);
            listView.Adapter = adapter;
        }

        protected override void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            adapter.OnContactItemClick(sender, e);
        }
    }
}
