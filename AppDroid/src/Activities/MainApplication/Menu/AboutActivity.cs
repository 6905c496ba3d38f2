/*
 * Shows the app version from settings and two buttons: one opens the conditions-of-use screen
 * through the navigator, and the other opens the privacy URL supplied by the service.
 */
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using App.Droid.Activities.Shared;
using Lib.Common;
using Lib.Common.Contracts;
using Lib.Common.Settings;

namespace App.Droid.Activities.MainApplication.Menu
{
    [Activity(Theme = "@style/AppTheme.NoTitleBar")]
    public class AboutActivity : BaseActivity
    {
        private Button conditionOfUseButton;
        private Button privacyButton;
        private ISettingsManager settingManager;
        private INavigator navigator;
        private ITalbetorService talbetorService;

        /// <summary>
        /// Services are resolved before SetupActivity, because the version label and the click
        /// handlers use them.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            settingManager = IoC.Current.Resolve<ISettingsManager>();
            navigator = IoC.Current.Resolve<INavigator>();
            talbetorService = IoC.Current.Resolve<ITalbetorService>();

            SetContentView(Resource.Layout.About);

            SetupActivity();
        }

        /// <summary>
        /// The version label is set once at creation, while the privacy lambda reads the URL from
        /// the service each time it is clicked.
        /// </summary>
        private void SetupActivity()
        {
            var versionTextView = FindViewById<TextView>(Resource.Id.appVersionLabel);
            versionTextView.Text = settingManager.AppVersionNumber;

            conditionOfUseButton = FindViewById<Button>(Resource.Id.conditionsButton);
            conditionOfUseButton.Click += (a, c) => {
                navigator.ShowConditionsOfUseScreen();
            };

            privacyButton = FindViewById<Button>(Resource.Id.privacyButton);
            privacyButton.Click += (a, c) => {
                navigator.OpenUrl(talbetorService.URLPrivacy);
            };
        }
    }
}
