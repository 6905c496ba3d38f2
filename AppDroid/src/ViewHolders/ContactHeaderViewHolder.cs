/*
 * Holds the header-name text view of a contact list header row, looked up once in the constructor
 * from the row view it is given.
 */
using System;

namespace App.Droid.ViewHolders
{
    public class ContactHeaderViewHolder : Java.Lang.Object
    {
        public Android.Widget.TextView HeaderName { get; set; }

        public ContactHeaderViewHolder(Android.Views.View view)
        {
            HeaderName = view.FindViewById<Android.Widget.TextView>(Resource.Id.header_Name);
        }
    }
}
