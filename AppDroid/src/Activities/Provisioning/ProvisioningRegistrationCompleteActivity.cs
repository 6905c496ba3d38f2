/*
 * Shows the registration-complete screen with a single button that calls FinishProvisioning on the
 * provisioning service and then closes the activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Activities.Shared;
using Lib.Common;
using Lib.Common.Provisioning;

namespace App.Droid.Activities.Provisioning
{
    /// <summary>
    /// In SingleInstance launch mode the activity is the only member of its own task, and a later
    /// start reuses the existing instance instead of creating another.
    /// </summary>
    [Activity(LaunchMode = Android.Content.PM.LaunchMode.SingleInstance)]
    public class ProvisioningRegistrationCompleteActivity : BaseActivity
    {
        #region Fields

        private Button startTalbetorButton;

        private IProvisioningService provisioningService;

        #endregion
        #region Protected Methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Resolved before SetupView, whose click handler calls it.
            this.provisioningService = IoC.Current.Resolve<IProvisioningService>();

            this.SetContentView(Resource.Layout.ProvisioningRegistrationComplete);
            this.SetupActionBarLogo();

            this.SetupView();
        }

        private void SetupView()
        {
            this.startTalbetorButton = base.FindViewById<Button>(Resource.Id.provisioning_begin_using_the_app_button);
            this.startTalbetorButton.Click += (a, c) =>
            {
                provisioningService.FinishProvisioning();
                Finish();
            };
        }

        #endregion
    }
}
