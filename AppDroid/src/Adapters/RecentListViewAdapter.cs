/*
 * Shows the call log, newest first. Each row gets a name or an unknown-number label, the number
 * formatted as it would be while typing it, the duration, a localised date, a contact photo and an
 * icon for the call type. The list of recent calls is loaded once, when the adapter is created.
 * Photos are looked up by phone number and cached in a dictionary that lasts as long as the
 * adapter. A single as-you-type formatter is shared by all rows and reset before each number.
 * Tapping a row dials its number when there is one.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using App.Droid.Extensions;
using App.Droid.ViewHolders;
using Lib.Common;
using Lib.Common.Enums;
using Lib.Droid;
using Lib.Droid.Models;
using libphonenumber;
using System;
using System.Collections.Generic;
using System.Linq;

namespace App.Droid.Adapters
{
    public class RecentListViewAdapter : BaseAdapter
    {
        private Activity context;
        private List<RecentCall> recentCalls;
        private IContactsProvider contactsProvider;
        private ICallService callService;
        private Dictionary<string, Bitmap> bitmaps;
        /// <summary>
        /// One formatter is shared by every row, so it must be cleared before each number or the
        /// digits would pile up.
        /// </summary>
        private AsYouTypeFormatter formatter;

        public RecentListViewAdapter(Activity context)
        {
            this.context = context;
            contactsProvider = IoC.Current.Resolve<IContactsProvider>();
            callService = IoC.Current.Resolve<ICallService>();
            bitmaps = new Dictionary<string, Bitmap>();

            // Numbers are formatted according to the "BE" region passed to libphonenumber.
            formatter = PhoneNumberUtil.Instance.GetAsYouTypeFormatter("BE");
            recentCalls = GetAllRecents();
        }

        private List<RecentCall> GetAllRecents()
        {
            // Passes true to GetRecentCalls and sorts the result by Date in descending order, so
            // the most recent call comes first.
            return contactsProvider
                .GetRecentCalls(true)
                .OrderByDescending(x => x.Date)
                .ToList();
        }

        public override int Count
        {
            get { return this.recentCalls.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;
            RecentCall recentCall = recentCalls[position];
            RecentCallItemViewHolder recentCallItemViewHolder;

            if (convertView != null)
            {
                view = convertView;
                recentCallItemViewHolder = (RecentCallItemViewHolder)view.Tag;
            }
            else
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.calllog_listitem, parent, false);
                recentCallItemViewHolder = new RecentCallItemViewHolder(view);
                view.Tag = recentCallItemViewHolder;
            }

            // setup call name
            if (!String.IsNullOrEmpty(recentCall.Name))
            {
                recentCallItemViewHolder.Name.Text = recentCall.Name;
            } else
            {
                recentCallItemViewHolder.Name.Text = context.Resources.GetString(Resource.String.unknown_number);
            }

            // setup call number
            if (!String.IsNullOrEmpty(recentCall.PhoneNumber))
            {
                // Feeding the digits one at a time builds the formatted string step by step. Only
                // the result after the last character is kept, so it is the formatting of the
                // whole number.
                formatter.Clear();
                string result = "";
                foreach (char c in recentCall.PhoneNumber)
                {
                    result = formatter.InputDigit(c);
                }
                recentCallItemViewHolder.PhoneNumber.Text = result;
            } else
            {
                recentCallItemViewHolder.PhoneNumber.Text = context.Resources.GetString(Resource.String.unknown_number);
            }

            // setup duration
            TimeSpan duration = TimeSpan.FromSeconds(recentCall.Duration);
            recentCallItemViewHolder.Duration.Text = duration.FormatTimeInToLocalizedString();

            // setup date
            recentCallItemViewHolder.Date.Text = recentCall.Date.FormatDateToLocalizedString(context);

            // select photo
            SetupContactImageView(recentCallItemViewHolder, recentCall);
            // set icon
            SetupCallTypeImageView(recentCallItemViewHolder, recentCall);
            return view;
        }

        private static void SetupCallTypeImageView(RecentCallItemViewHolder viewHolder, RecentCall recentCall)
        {
            // Call types other than these three leave the ImageView unchanged, so a recycled row
            // keeps whatever icon it had before.
            switch (recentCall.Type)
            {
                case CallType.MISSED:
                    viewHolder.Type.SetImageResource(Resource.Drawable.ic_calllog_missedcall);
                    break;
                case CallType.INCOMING:
                    viewHolder.Type.SetImageResource(Resource.Drawable.ic_calllog_incomingcall);
                    break;
                case CallType.OUTGOING:
                    viewHolder.Type.SetImageResource(Resource.Drawable.ic_calllog_outgoingcall);
                    break;
            }
        }

        /// <summary>
        /// Shared by rows with the same number, because the cache is keyed by the number string
        /// rather than by the row.
        /// </summary>
        private void SetupContactImageView(RecentCallItemViewHolder viewHolder, RecentCall recentCall)
        {
            // Also runs for calls with no number, which are cached under the empty number. The
            // lookup result, including null, is cached, so a failed lookup is not retried.
            string phoneNumber = recentCall.PhoneNumber ?? string.Empty;
            if (!bitmaps.ContainsKey(phoneNumber))
            {
                bitmaps[phoneNumber] = contactsProvider.GetImageForPhoneNumber(phoneNumber);
            }

            Bitmap bitmap = bitmaps[phoneNumber];
            if (bitmap != null)
            {
                viewHolder.Photo.SetImageBitmap(bitmap);
            } else
            {
                viewHolder.Photo.SetImageResource(Resource.Drawable.ic_introtutorial_avatar);
            }
        }

        public void OnRecentItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // The tapped position indexes recentCalls directly, so it must come from this
            // adapter's rows.
            RecentCall recentCall = recentCalls.ElementAt(e.Position);
            if (recentCall != null)
            {
                // Rows with no number, shown with the unknown-number label, do nothing when
                // tapped.
                if (!String.IsNullOrEmpty(recentCall.PhoneNumber))
                {
                    callService.CallNumber(recentCall.PhoneNumber);
                }
            }
        }
    }
}
