using Android.Widget;
using App.Droid.Adapters;
using Lib.Droid;
using System;

namespace App.Droid.Fragments
{
    /// <summary>
    /// Contacts tab: all contacts under first-letter headers, filtered by the action bar search;
    /// tapping one calls its number, or offers a chooser when it has several. The list is rebuilt
    /// when AndroidContactsProvider.RefreshContacts has been set.
    /// </summary>
    public class ContactsFragment : ListTabFragment
    {
        ContactListViewAdapter adapter;

        public ContactsFragment()
        {
            IsSearchable(true);
        }

        public ContactsFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            IsSearchable(true);
        }

        protected override int Tab => 3;

        protected override string Permission => Android.Manifest.Permission.ReadContacts;

        protected override bool Stale
        {
            get { return AndroidContactsProvider.RefreshContacts; }
            set { AndroidContactsProvider.RefreshContacts = value; }
        }

        protected override void Rebuild()
        {
            adapter = new ContactListViewAdapter(context);
            listView.Adapter = adapter;
        }

        protected override void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            adapter.OnContactItemClick(sender, e);
        }

        public override void SearchChanged(string text)
        {
            if (adapter != null)
            {
                adapter.SearchContacts(text);
            }
        }
    }
}
