/*
 * Keeps the number and label text views of one phone-number row, each located by its id in the
 * view passed to the constructor.
 */
using System;

namespace App.Droid.ViewHolders
{
    public class PhonenumberViewHolder : Java.Lang.Object
    {
        public Android.Widget.TextView Label { get; set; }

        public Android.Widget.TextView PhoneNumber { get; set; }

        public PhonenumberViewHolder(Android.Views.View view)
        {
            PhoneNumber = view.FindViewById<Android.Widget.TextView>(Resource.Id.phoneNumber_Number);
            Label = view.FindViewById<Android.Widget.TextView>(Resource.Id.phoneNumber_Label);
        }
    }
}
