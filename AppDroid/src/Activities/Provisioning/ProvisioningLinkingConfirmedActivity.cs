/*
 * Shows the number of the landline selected in the provisioning service and lets the user confirm
 * the link or cancel back to the SSO login screen. Views and button handlers are wired only when a
 * landline is selected. Without one, the layout shows no number and its buttons have no handlers.
 * Next hands confirmation to the service, which decides what comes next.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using App.Droid.Activities.Shared;
using Lib.Common;
using Lib.Common.Contracts;
using Lib.Common.Provisioning;
using System;

namespace App.Droid.Activities.Provisioning
{
    [Activity]
    public class ProvisioningLinkingConfirmedActivity : BaseActivity
    {
        private Button cancelButton;
        private TextView confirmNumberLabelView;
        private Button nextButton;
        private IProvisioningService provisioningService;
        private INavigator navigator;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            provisioningService = IoC.Current.Resolve<IProvisioningService>();
            navigator = IoC.Current.Resolve<INavigator>();

            SetContentView(Resource.Layout.provisioning_linking_confirmed);

            this.SetupActionBarLogo();

            if (provisioningService.SelectedLandLine != null)
            {
                SetupView();
                // SetupButtonActions uses the buttons found by SetupView, so it must run after it.
                SetupButtonActions();
            }
        }

        private void SetupButtonActions()
        {
            cancelButton.Click += (object sender, EventArgs e) =>
            {
                // Finishing after the navigation removes this screen from the back stack.
                navigator.GoBackToSSOLoginScreen();
                Finish();
            };

            nextButton.Click += (object sender, EventArgs e) =>
            {
                provisioningService.ConfirmLinkConfirmed();
            };
        }

        private void SetupView()
        {
            confirmNumberLabelView = FindViewById<TextView>(Resource.Id.confirmationNumberLabel);
            confirmNumberLabelView.Text = provisioningService.SelectedLandLine.Number;

            nextButton = FindViewById<Button>(Resource.Id.buttonConfirm);

            cancelButton = FindViewById<Button>(Resource.Id.buttonCancel);
        }
    }
}
