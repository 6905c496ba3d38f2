/*
 * Shows the settings screen: two switches start from the settings manager's flags and write each
 * change straight back, the phone number is shown read-only, and tapping the account row opens the
 * OAuth web view.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using App.Droid.Activities.Provisioning;
using App.Droid.Activities.Shared;
using Lib.Common;
using Lib.Common.Settings;


namespace App.Droid.Activities.MainApplication.Menu
{
	[Activity]
	public class SettingsActivity : BaseActivity
	{
		private ISettingsManager settingsManager;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.Settings);
			this.SetupActionBarLogo();
			SetupActivity();
		}

		private void SetupActivity()
		{
			// Resolved before any view is wired up, because every handler below closes over this
			// field.
			settingsManager = IoC.Current.Resolve<ISettingsManager>();

			Switch displayNumberSwitch = FindViewById<Switch>(Resource.Id.displayNumberSwitch);
			// Checked is set before CheckedChange is hooked, so loading the stored value does not
			// write it back through the handler.
			displayNumberSwitch.Checked = settingsManager.DisplayMyNumber;
			displayNumberSwitch.CheckedChange += (s, e) => settingsManager.DisplayMyNumber = e.IsChecked;

			Switch evaluateQualitySwitch = FindViewById<Switch>(Resource.Id.evaluateQualitySwitch);
			evaluateQualitySwitch.Checked = settingsManager.EvaluateCallQuality;
			evaluateQualitySwitch.CheckedChange += (s, e) => settingsManager.EvaluateCallQuality = e.IsChecked;

			FindViewById<TextView>(Resource.Id.settingsPhoneNumberText).Text = settingsManager.PhoneNumber;
			FindViewById<RelativeLayout>(Resource.Id.settingsAccountLayout).Click += (a, c) => StartActivity(typeof(OAuthWebviewActivity));
		}
	}
}
