/*
 * Lists devices from the provisioning service, each with an unlink button. The list is taken once,
 * when the adapter is created. GetView stores the row's device in a field and then binds the view
 * from that field, so the two steps must run in that order. Each bind attaches a new click
 * listener carrying the row's device and the provisioning service.
 */
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using App.Droid.ViewHolders;
using Lib.Common;
using Lib.Common.Provisioning;
using System;
using System.Collections.Generic;

namespace App.Droid.Adapters
{
    public class DeviceListViewAdapter : BaseAdapter
    {
        private Activity context;
        private List<Device> devices;
        private IProvisioningService provisioningService;
        /// <summary>
        /// The device currently being bound. GetView sets it and UpdateDeviceFields reads it.
        /// </summary>
        private Device device;

        public DeviceListViewAdapter(Activity context)
        {
            this.context = context;
            provisioningService = IoC.Current.Resolve<IProvisioningService>();
            // The adapter keeps this list instance. Changes appear only when a new adapter is
            // created, as in UnlinkAppManagementActivity.BuildDevicesListView.
            devices = provisioningService.GetDevicesList();
        }

        public override int Count
        {
            get { return this.devices.Count; }
        }

        public override Java.Lang.Object GetItem(int position)
        {
            // Always returns null. Callers get a row's device through GetDevice.
            return null;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view;
            DeviceViewHolder viewHolder;
            // Must be set before UpdateDeviceFields runs, because that method reads the field and
            // not the position.
            device = GetDevice(position);

            if (convertView != null)
            {
                view = convertView;
                viewHolder = (DeviceViewHolder)view.Tag;
            }
            else
            {
                view = context.LayoutInflater.Inflate(Resource.Layout.device_listitem, parent, false);
                viewHolder = new DeviceViewHolder(view);
                view.Tag = viewHolder;
            }
            UpdateDeviceFields(viewHolder);
            return view;
        }

        private void UpdateDeviceFields(DeviceViewHolder deviceViewHolder)
        {
            deviceViewHolder.DeviceName.Text = device.DisplayName;
            deviceViewHolder.PhoneNumber.Text = device.PhoneNumber;
            // The modification date is formatted as a short date in the current culture and
            // inserted into a resource string.
            deviceViewHolder.ModifiedAt.Text = String.Format(context.Resources.GetString(Resource.String.label_mobile_unlinked_date_with_value), device.ModifiedAt.ToShortDateString());
            // Setting a listener replaces the one left on a recycled row, so the button always
            // acts on the device shown.
            deviceViewHolder.UnlinkButton.SetOnClickListener(new Listeners.OnDeviceClickListener(device, provisioningService));
        }

        public Device GetDevice(int position)
        {
            return devices[position];
        }
    }
}
