/*
 * Keeps the name text view and the photo image view of a contact row, both found in the given view
 * at construction. An id that is not found leaves its property null.
 */
using System;
using Android.Views;
using Android.Widget;

namespace App.Droid.ViewHolders
{
    public class ContactItemViewHolder : Java.Lang.Object
    {
        public TextView ContactName { get; set; }
        public ImageView Photo { get; set; }

        public ContactItemViewHolder(View view)
        {
            ContactName = view.FindViewById<TextView>(Resource.Id.contact_Name);
            Photo = view.FindViewById<ImageView>(Resource.Id.contact_Photo);
        }
    }
}
