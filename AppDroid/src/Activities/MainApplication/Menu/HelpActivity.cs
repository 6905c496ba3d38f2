/*
 * Shows a help screen whose single row opens the help URL from the service in whichever app
 * handles ACTION_VIEW for it.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Widget;
using Android.OS;
using App.Droid.Activities.Shared;
using App.Droid.Extensions;
using Lib.Common;
using Lib.Common.Settings;

namespace App.Droid.Activities.MainApplication.Menu
{
    [Activity]
    public class HelpActivity : BaseActivity
    {
        private ISettingsManager settingsManager;
        private ITalbetorService talbetorService;
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Help);
            this.SetupActionBarLogo();

            SetupActivity();
        }

        /// <summary>
        /// Services are resolved here rather than in OnCreate. The URL is read and parsed on each
        /// click, so it reflects the service value at that moment.
        /// </summary>
        private void SetupActivity()
        {
            settingsManager = IoC.Current.Resolve<ISettingsManager>();
            talbetorService = IoC.Current.Resolve<ITalbetorService>();

            RelativeLayout helpButton = FindViewById<RelativeLayout>(Resource.Id.helpLayout);
            helpButton.Click += (a, c) => {
                var uri = Uri.Parse(talbetorService.URLHelp);
                var intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            };
        }
    }
}
