/*
 * Shows the device list for the selected landline so the user can pick one to unlink. The layout
 * is inflated once, and the list is built only when the provisioning service has something to
 * show. The service is resolved from the container in OnCreate and is used by every later step.
 * SetupView finds the views, attaches the list adapter and fills in the explanatory text.
 * BuildDevicesListView replaces the adapter, and the new adapter reads the device list again when
 * it is created.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Widget;
using App.Droid.Activities.Shared;
using App.Droid.Adapters;
using Lib.Common;
using Lib.Common.Provisioning;

namespace App.Droid.Activities.DeviceManagement
{
    [Activity(ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class UnlinkAppManagementActivity : BaseActivity
    {
        private ListView devicesListView;
        private DeviceListViewAdapter deviceListViewAdapter;
        private TextView unlinkAppTextView;
        private IProvisioningService provisioningService;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            provisioningService = IoC.Current.Resolve<IProvisioningService>();
            SetContentView(Resource.Layout.UnlinkAppManagementView);
            this.SetupActionBarLogo();

            // Without a selected landline, only the empty layout is shown here. OnResume can still
            // finish the setup later.
            if (provisioningService.SelectedLandLine != null)
            {
                SetupView();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The list is rebuilt on every resume to pick up devices unlinked elsewhere. A screen
            // opened before a landline was selected is set up once one is.
            if (provisioningService.GetDevicesList() != null)
            {
                // A null devicesListView means SetupView has not run yet. SetupView reads
                // SelectedLandLine.Number, so this path expects a landline to be selected by now.
                if (devicesListView == null)
                {
                    SetupView();
                }
                else
                {
                    BuildDevicesListView();
                }
            }
        }

        private void SetupView()
        {
            // setup devices list 
            devicesListView = FindViewById<ListView>(Resource.Id.devicesListView);
            BuildDevicesListView();

            unlinkAppTextView = FindViewById<TextView>(Resource.Id.UnlinkAppText);

            // update textview
            if (provisioningService.NeedsProvisioning)
            {
                // The landline number fills the placeholder in one of two labels. The label is
                // chosen by whether provisioning is still needed.
                unlinkAppTextView.Text = string.Format(Resources.GetString(Resource.String.label_mobile_selectdelink), provisioningService.SelectedLandLine.Number);
            }
            else
            {
                unlinkAppTextView.Text = string.Format(Resources.GetString(Resource.String.label_mobile_selectdelink_change), provisioningService.SelectedLandLine.Number);
            }
        }

        private void OpenWebPage(string url)
        {
            Uri uri = Uri.Parse(url);
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        private void BuildDevicesListView()
        {
            // A fresh adapter is created instead of refreshing the old one. Its constructor is
            // what fetches the current device list from the provisioning service.
            deviceListViewAdapter = new DeviceListViewAdapter(this);
            devicesListView.Adapter = deviceListViewAdapter;
        }

    }
}
