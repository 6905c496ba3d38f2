/*
 * Confirms that a device was unlinked, using the UnlinkedDevice held by the provisioning service.
 * The views are wired up only when that device is set. The Next button tells the service the
 * confirmation is complete and then closes the screen.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Lib.Common;
using Lib.Common.Provisioning;
using Android.Views;

namespace App.Droid.Activities.DeviceManagement
{
    [Activity]
    public class UnlinkedAppSuccessfulActivity : Shared.BaseActivity
    {
        private Button nextButton;
        private TextView unlinkedTextView;
        private TextView nextToUnlinkTextView;

        private IProvisioningService provisioningService;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            provisioningService = IoC.Current.Resolve<IProvisioningService>();
            SetContentView(Resource.Layout.UnlinkedAppSuccessfulView);
            this.SetupActionBarLogo();

            // With no unlinked device recorded, the screen stays as a bare layout with no button
            // handler.
            if (provisioningService.UnlinkedDevice != null)
            {
                SetupView();
            }
        }

        private void SetupView()
        {
            Device unlinkedDevice = provisioningService.UnlinkedDevice;

            nextButton = FindViewById<Button>(Resource.Id.NextButton);
            nextButton.Click += delegate
            {
                // The service is told first and the activity finishes afterwards, so the
                // confirmation is recorded before the screen goes away.
                provisioningService.CompleteConfirmUnlinkDevice();
                Finish();
            };

            unlinkedTextView = FindViewById<TextView>(Resource.Id.UnlinkedConfirmationText);
            unlinkedTextView.Text = string.Format(GetString(Resource.String.label_mobile_unlinked), unlinkedDevice.DisplayName);

            nextToUnlinkTextView = FindViewById<TextView>(Resource.Id.NextButtonIndication);
            if (!provisioningService.NeedsProvisioning)
            {
                // Invisible keeps the hint's space in the layout and only hides the text. It is
                // hidden when no further provisioning is needed.
                nextToUnlinkTextView.Visibility = ViewStates.Invisible;
            }
        }
    }
}
