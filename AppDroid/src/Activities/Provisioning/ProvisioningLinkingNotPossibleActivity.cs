/*
 * Tells the user that the device cannot be linked and offers two ways out. Unlink asks the
 * provisioning service to show the unlink-devices screen, and cancel asks the navigator to return
 * to the SSO login screen. In both cases this activity then finishes, so it does not stay on the
 * back stack.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Activities.Shared;
using Lib.Common;
using Lib.Common.Contracts;
using Lib.Common.Provisioning;

namespace App.Droid.Activities.Provisioning
{
    [Android.App.Activity(MainLauncher = false)]
    public class ProvisioningLinkingNotPossibleActivity : BaseActivity
    {
        #region Protected Methods

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Both services are resolved before the click handlers that use them are attached.
            this.provisioningService = IoC.Current.Resolve<IProvisioningService>();
            this.navigator = IoC.Current.Resolve<INavigator>();

            this.SetContentView(Resource.Layout.ProvisioningLinkingNotPossible);
            this.SetupActionBarLogo();

            this.SetupView();
            // Order matters here: SetupView finds the buttons that SetupButtonActions attaches
            // handlers to, and in the reverse order the handlers would be attached to null fields.
            this.SetupButtonActions();
        }

        #endregion
        #region Private Methods

        private void SetupButtonActions()
        {
            this.CancelActionButton();
            this.UnlinkActionButton();
        }

        private void SetupView()
        {
            this.cancelButton = base.FindViewById<Button>(Resource.Id.provisioning_linking_not_possible_cancel);
            this.unlinkButton = base.FindViewById<Button>(Resource.Id.provisioning_linking_not_possible_unlink);
        }

        private void UnlinkActionButton()
        {
            this.unlinkButton.Click += (a, c) =>
            {
                // The service call comes first, and Finish then closes this screen.
                this.provisioningService.GoToUnlinkDevicesScreen();
                this.Finish();
            };
        }

        private void CancelActionButton()
        {
            this.cancelButton.Click += (a, c) =>
            {
                // Navigation back to the SSO login screen happens before this activity finishes.
                this.navigator.GoBackToSSOLoginScreen();
                this.Finish();
            };
        }

        private void OpenWebPage(string url)
        {
            var uri = Android.Net.Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            this.StartActivity(intent);
        }

        #endregion
        #region Fields

        private Button cancelButton;
        private Button unlinkButton;

        private IProvisioningService provisioningService;
        private INavigator navigator;

        #endregion
    }
}
