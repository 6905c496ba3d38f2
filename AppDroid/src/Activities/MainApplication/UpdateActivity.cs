/*
 * Shows an update screen whose single store button opens the talbetor service's upgrade URL
 * through an ACTION_VIEW intent.
 */
using Android.App;
using Android.Content;
using App.Droid.Activities.Shared;
using Lib.Common;
using Lib.Common.Provisioning;
using System;

namespace App.Droid.Activities.MainApplication
{
    [Activity(MainLauncher =false, Theme = "@style/AppTheme.NoTitleBar")]
    class UpdateActivity : BaseActivity
    {
        Android.Widget.Button storeButton;

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            this.SetContentView(Resource.Layout.UpdateLayout);

            this.storeButton = base.FindViewById<Android.Widget.Button>(Resource.Id.storeButton);

            this.storeButton.Click += this.StoreButtonClicked;
        }

        private void StoreButtonClicked(object sender, EventArgs e)
        {
            // When no ITalbetorService can be resolved, the click is ignored and the screen stays
            // as it is.
            if(IoC.Current.CanResolve<ITalbetorService>())
            {
                var uri = Android.Net.Uri.Parse(IoC.Current.Resolve<ITalbetorService>().UpgradeUrl);
                var intent = new Intent(Intent.ActionView, uri);
                this.StartActivity(intent);
            }
        }
    }
}
