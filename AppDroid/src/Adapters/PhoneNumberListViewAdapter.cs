/*
 * Shows a contact's phone numbers as rows with the number and its label. ContactListViewAdapter
 * uses it for the choice popup when a contact has two or more numbers. It keeps the list it is
 * given and reads rows from it by position. GetContactPhoneNumber lets the click handler find the
 * chosen number.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using App.Droid.ViewHolders;
using Lib.Droid;
using System;
using System.Collections.Generic;

namespace App.Droid.Adapters
{
    public class PhoneNumberListViewAdapter : BaseAdapter
    {
        private Activity context;
        private List<ContactPhoneNumber> phonenumbers;

        public PhoneNumberListViewAdapter(Activity context, List<ContactPhoneNumber> phonenumbers)
        {
            this.context = context;
            // The caller's list is kept by reference, so the rows reflect that list's contents.
            this.phonenumbers = phonenumbers;
        }

        public override int Count
        {
            get { return this.phonenumbers.Count; }
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;
            ContactPhoneNumber phonenumber = phonenumbers[position];
            PhonenumberViewHolder viewHolder;

            if (convertView != null)
            {
                view = convertView;
                // Every view built here is tagged with a PhonenumberViewHolder, so a recycled view
                // can be cast straight back to one.
                viewHolder = (PhonenumberViewHolder)view.Tag;
            }
            else
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.phonenumber_listitem, parent, false);
                viewHolder = new PhonenumberViewHolder(view);
                view.Tag = viewHolder;
            }

            viewHolder.PhoneNumber.Text = phonenumber.PhoneNumber;
            viewHolder.Label.Text = phonenumber.Label;

            return view;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Always null. Callers use GetContactPhoneNumber to get a row's number.
            return null;
        }

        public ContactPhoneNumber GetContactPhoneNumber(int position)
        {
            // Indexes the list directly. The position must come from a row of this adapter.
            return phonenumbers[position];
        }
    }
}
