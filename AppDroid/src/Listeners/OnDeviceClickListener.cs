/*
 * Click listener bound to one device. Any click with a non-null view asks the provisioning service
 * to unlink that device, using the service given at construction.
 */
using Android.Views;
using Lib.Common.Provisioning;
using System;
using System.Threading.Tasks;

namespace App.Droid.Listeners
{
    public class OnDeviceClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private Device device;
        private IProvisioningService service;

        public OnDeviceClickListener(Device device, IProvisioningService service)
        {
            this.device = device;
            this.service = service;
        }

        public void OnClick(View v)
        {
            if (v != null)
            {
                service.UnlinkDevice(device);
            }
        }
    }
}
