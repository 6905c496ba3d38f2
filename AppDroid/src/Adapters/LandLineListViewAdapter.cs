/*
 * Lists the fixed landlines returned by the provisioning service, one row per line with its number
 * and a usage label. The list is fetched once, when the adapter is created, and
 * GetSelectedLandLine returns an entry by position. The label depends on whether provisioning is
 * still needed. If it is, the free slots come from an Android string resource. If not, the count
 * of linked devices comes from a string provided by the translation service.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using App.Droid.ViewHolders;
using Lib.Common;
using Lib.Common.Contracts;
using Lib.Common.Provisioning;
using System.Collections.Generic;

namespace App.Droid.Adapters
{
    public class LandLineListViewAdapter : BaseAdapter
    {
        private Activity context;
        private List<FixedLandLine> landLines;
        private IProvisioningService provisioningService;
        private ITranslationService translator;

        public LandLineListViewAdapter(Activity context)
        {
            this.context = context;
            provisioningService = IoC.Current.Resolve<IProvisioningService>();
            translator = IoC.Current.Resolve<ITranslationService>();

            // Fetched once. Later changes from the service are not seen by this adapter.
            landLines = provisioningService.GetFixedLandLines();
        }

        public override int Count
        {
            get { return this.landLines.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Always null. Callers use GetSelectedLandLine to get a row's landline.
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;
            FixedLandLine landLine = landLines[position];
            LandLineViewHolder landLineViewHolder;

            if (convertView != null)
            {
                view = convertView;
                landLineViewHolder = (LandLineViewHolder)view.Tag;
            }
            else
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.landline_listitem, parent, false);
                landLineViewHolder = new LandLineViewHolder(view);
                view.Tag = landLineViewHolder;
            }

            landLineViewHolder.PhoneNumber.Text = landLine.Number;

            if (provisioningService.NeedsProvisioning)
            {
                // During provisioning the row shows AvailableSlots, the room left for new apps.
                landLineViewHolder.Available.Text = string.Format(context.Resources.GetString(Resource.String.label_availableslots), landLine.AvailableSlots);
            }
            else
            {
                // Outside provisioning the row shows how many devices use the line. The label text
                // comes from the translation service, not from Android resources.
                landLineViewHolder.Available.Text = string.Format(translator.GetString("label_usedapps"), landLine.Devices.Count);
            }

            return view;
        }

        public FixedLandLine GetSelectedLandLine(int position)
        {
            return landLines[position];
        }
    }
}
