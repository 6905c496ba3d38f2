/*
 * Shown when linking fails. A Help button opens the page held in talbetorService.URLHelp, and a
 * Cancel button returns to the SSO login screen and closes this activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using App.Droid.Activities.Shared;
using Lib.Common;
using Lib.Common.Contracts;
using System;

namespace App.Droid.Activities.Provisioning
{
    [Activity]
    public class ProvisioningLinkingUnsuccessfulActivity : BaseActivity
    {
        private Button buttonCancel;
        private Button buttonHelp;
        private INavigator navigator;
        private ITalbetorService talbetorService;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            navigator = IoC.Current.Resolve<INavigator>();
            talbetorService = IoC.Current.Resolve<ITalbetorService>();

            SetContentView(Resource.Layout.provisioning_linking_unsuccessfull);
            this.SetupActionBarLogo();

            SetupView();
        }

        private void SetupView()
        {
            buttonHelp = FindViewById<Button>(Resource.Id.buttonHelp);
            buttonHelp.Click += (object sender, EventArgs e) => { talbetorService.URLHelp.OpenWebPage(this); };

            buttonCancel = FindViewById<Button>(Resource.Id.linkingUnsuccessfullButtonCancel);
            // Finish after the navigation keeps Back on the login screen from returning here.
            buttonCancel.Click += (object sender, EventArgs e) => { navigator.GoBackToSSOLoginScreen(); Finish(); };
        }
    }
}
