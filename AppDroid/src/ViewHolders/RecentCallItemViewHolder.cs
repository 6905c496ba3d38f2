/*
 * Caches the six child views of a recent-call row: the photo, number, name, date, duration and
 * call-type icon. Each is located by its id in the given row view when the holder is built.
 */
using System;

using Android.Views;
using Android.Widget;

namespace App.Droid.ViewHolders
{
    /// <summary>
    /// View holder for recent call list item.
    /// </summary>
    public class RecentCallItemViewHolder : Java.Lang.Object
    {
        public ImageView Photo { get; set; }

        public TextView PhoneNumber { get; set; }

        public TextView Name { get; set; }

        public TextView Date { get; set; }

        public TextView Duration { get; set; }

        public ImageView Type { get; set; }

        public RecentCallItemViewHolder(View view)
        {
            Photo = view.FindViewById<ImageView>(Resource.Id.recentCall_Photo);
            PhoneNumber = view.FindViewById<TextView>(Resource.Id.recentCall_PhoneNumber);
            Name = view.FindViewById<TextView>(Resource.Id.recentCall_Name);
            // Date and Type hold views, a text view and an image view, not a date or a call-type
            // value.
            Date = view.FindViewById<TextView>(Resource.Id.recentCall_CallDate);
            Duration = view.FindViewById<TextView>(Resource.Id.recentCall_CallDuration);
            Type = view.FindViewById<ImageView>(Resource.Id.recentCall_CallType);
        }
    }
}
