/*
 * Holds the phone-number and availability text views of a landline row. Both are found in the
 * given view when the holder is created and stay settable afterwards.
 */
using System;

namespace App.Droid.ViewHolders
{
    public class LandLineViewHolder : Java.Lang.Object
    {
        public Android.Widget.TextView PhoneNumber
        {
            get; set;
        }

        public Android.Widget.TextView Available
        {
            get; set;
        }

        public LandLineViewHolder(Android.Views.View view)
        {
            PhoneNumber = view.FindViewById<Android.Widget.TextView>(Resource.Id.landLine_PhoneNumber);
            Available = view.FindViewById<Android.Widget.TextView>(Resource.Id.landLine_Available);
        }
    }
}
