/*
 * Holds the four child views of a device row: the name, phone number, modified-at text and unlink
 * button. Each is found once in the constructor from the row view passed in.
 */
using System;

namespace App.Droid.ViewHolders
{
    public class DeviceViewHolder : Java.Lang.Object
    {
        public DeviceViewHolder(Android.Views.View view)
        {
            DeviceName = view.FindViewById<Android.Widget.TextView>(Resource.Id.device_Name);
            PhoneNumber = view.FindViewById<Android.Widget.TextView>(Resource.Id.device_PhoneNumber);
            ModifiedAt = view.FindViewById<Android.Widget.TextView>(Resource.Id.device_ModifiedAt);
            UnlinkButton = view.FindViewById<Android.Widget.Button>(Resource.Id.device_UnlinkButton);
        }

        /// <summary>
        /// The setters are private, so these references stay as found at construction and callers
        /// can only read them.
        /// </summary>
        public Android.Widget.TextView ModifiedAt { get; private set; }

        public Android.Widget.TextView DeviceName { get; private set; }

        public Android.Widget.TextView PhoneNumber { get; private set; }

        public Android.Widget.Button UnlinkButton { get; private set; }
    }
}
