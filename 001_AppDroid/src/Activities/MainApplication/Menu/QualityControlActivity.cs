using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Activities.Provisioning;
using App.Droid.Activities.Shared;
using App.Droid.Utilities;
using Lib.Common;
using Lib.Common.Settings;


namespace App.Droid.Activities.MainApplication.Menu
{
	[Activity]
	public class QualityControlActivity : BaseActivity
	{
		private ISettingsManager settingsManager;

		private IConnectionManager connectionManager;

		private ICallService callService;

		private ITMSLoginService loginService;

		private ProgressBar progressBar;

		private ProgressBar internetProgressbar;

		private ImageView wifiConnectionImageView;

		private ImageView internetAccessImageView;

		private ImageView networkQualityImageView;

		private RelativeLayout internetView;

		private RelativeLayout networkView;

		private TextView networkStatus;

		private TextView wifiStatus;

		private TextView internetConnectionStatus;

		private View internetSeperator;

		private View networkSeperator;

		private bool waitingForQualityCheck;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			settingsManager = IoC.Current.Resolve<ISettingsManager>();
			callService = IoC.Current.Resolve<ICallService>();
			connectionManager = IoC.Current.Resolve<IConnectionManager>();
			loginService = IoC.Current.Resolve<ITMSLoginService>();
			SetContentView(2130968618);
			this.SetupActionBarLogo();
			SetupView();
			CheckWifi();
		}

		private void SetupView()
		{
			progressBar = FindViewById<ProgressBar>(2131362042);
			internetProgressbar = FindViewById<ProgressBar>(2131362036);
			wifiConnectionImageView = FindViewById<ImageView>(2131362032);
			internetAccessImageView = FindViewById<ImageView>(2131362038);
			networkQualityImageView = FindViewById<ImageView>(2131362044);
			internetView = FindViewById<RelativeLayout>(2131362035);
			networkView = FindViewById<RelativeLayout>(2131362041);
			networkStatus = FindViewById<TextView>(2131362046);
			wifiStatus = FindViewById<TextView>(2131362034);
			internetConnectionStatus = FindViewById<TextView>(2131362040);
			internetSeperator = FindViewById<View>(2131362039);
			networkSeperator = FindViewById<View>(2131362045);

			// Every row after Wi-Fi starts hidden, and each row is only revealed when the step
			// before it passes.
			internetView.Visibility = ViewStates.Invisible;
			networkView.Visibility = ViewStates.Invisible;
			networkStatus.Visibility = ViewStates.Invisible;
			networkQualityImageView.Visibility = ViewStates.Invisible;
			internetAccessImageView.Visibility = ViewStates.Invisible;
			wifiStatus.Visibility = ViewStates.Invisible;
			internetConnectionStatus.Visibility = ViewStates.Invisible;
			networkSeperator.Visibility = ViewStates.Invisible;
		}

		private void CheckWifi()
		{
			if (settingsManager.HasWifi())
			{
				wifiConnectionImageView.SetImageDrawable(Resources.GetDrawable(2130837626));
				internetView.Visibility = ViewStates.Visible;
				internetProgressbar.Visibility = ViewStates.Visible;
				wifiStatus.Visibility = ViewStates.Invisible;
				// The internet test runs off the UI thread, and the quality step only follows once
				// it passes, so the three checks always run in order: Wi-Fi, internet, quality.
				ThreadPool.QueueUserWorkItem(o => CheckInternet());
				return;
			}

			// Without Wi-Fi the chain stops here; the internet and quality rows stay hidden as set
			// up in SetupView.
			wifiConnectionImageView.SetImageDrawable(Resources.GetDrawable(2130837620));
			wifiStatus.Animation = Animations.FadeIn(1000L);
			wifiStatus.Text = Resources.GetString(2131230827);
			wifiStatus.Visibility = ViewStates.Visible;
			internetSeperator.Visibility = ViewStates.Invisible;
			networkSeperator.Visibility = ViewStates.Invisible;
		}

		private void CheckInternet()
		{
			// This runs on a thread-pool thread, so every view change below goes through
			// RunOnUiThread.
			if (settingsManager.CheckInternet() && !connectionManager.IsBehindCaptivePortal)
			{
				RunOnUiThread(() =>
				{
					internetAccessImageView.SetImageDrawable(Resources.GetDrawable(2130837626));
					internetAccessImageView.Visibility = ViewStates.Visible;
					networkView.Animation = Animations.FadeIn(1000L);
					networkView.Visibility = ViewStates.Visible;
					networkSeperator.Visibility = ViewStates.Visible;
					internetProgressbar.Visibility = ViewStates.Invisible;
					// CheckWifiQuality touches views directly, so it has to be called from inside
					// this UI-thread lambda and not after it.
					CheckWifiQuality();
				});
				return;
			}

			RunOnUiThread(() =>
			{
				internetProgressbar.Visibility = ViewStates.Invisible;
				internetAccessImageView.SetImageDrawable(Resources.GetDrawable(2130837620));
				internetAccessImageView.Visibility = ViewStates.Visible;
				// When both tests fail, the captive-portal message takes priority over the generic
				// no-connection message.
				if (connectionManager.IsBehindCaptivePortal)
				{
					internetConnectionStatus.Text = Resources.GetString(2131230844);
				}
				else
				{
					internetConnectionStatus.Text = Resources.GetString(2131230827);
				}
				internetConnectionStatus.Animation = Animations.FadeIn(1000L);
				internetConnectionStatus.Visibility = ViewStates.Visible;
			});
		}

		private void CheckWifiQuality()
		{
			// A screen left while the internet check ran registers nothing.
			if (IsDestroyed)
			{
				return;
			}
			progressBar.Visibility = ViewStates.Visible;
			// The quality check needs a successful SDK login; otherwise the row shows a cross with
			// a message, and no handler is registered.
			if (loginService.SDKLoginStatus != LoginCallbackStatus.CONNECTED)
			{
				progressBar.Visibility = ViewStates.Invisible;
				networkQualityImageView.SetImageDrawable(Resources.GetDrawable(2130837620));
				networkQualityImageView.Visibility = ViewStates.Visible;
				networkStatus.Text = Resources.GetString(2131231110);
				networkStatus.Animation = Animations.FadeIn(1000L);
				networkStatus.Visibility = ViewStates.Visible;
				return;
			}

			// The handler is registered before the flag is set and the check starts, so a result
			// that comes back at once is not missed; OnDestroy removes this same handler.
			callService.RegisterQualityUpdateHandler(HandleQualityUpdate);
			waitingForQualityCheck = true;
			callService.StartQualityCheck();
		}

		private void HandleQualityUpdate(NetworkQuality quality)
		{
			// Quality updates are ignored unless a check is pending and the reading is known, so
			// only the first known result after StartQualityCheck is shown; later updates from the
			// same check change nothing.
			if (!waitingForQualityCheck || quality == NetworkQuality.UNKNOWN)
			{
				return;
			}

			// The flag is cleared here, on the callback thread, rather than inside the UI lambda;
			// a second update that arrives before the UI runs is then already rejected.
			waitingForQualityCheck = false;
			RunOnUiThread(() =>
			{
				progressBar.Visibility = ViewStates.Invisible;

				int drawableId;
				int messageId;
				switch (quality)
				{
					case NetworkQuality.BAD:
						drawableId = 2130837620;
						messageId = 2131231000;
						break;
					case NetworkQuality.UDP_BLOCKED:
						drawableId = 2130837620;
						messageId = 2131231016;
						break;
					case NetworkQuality.MEDIOCRE:
						drawableId = 2130837620;
						messageId = 2131230817;
						break;
					case NetworkQuality.GOOD:
						drawableId = 2130837626;
						messageId = 2131230959;
						break;
					// Any other value leaves the spinner hidden and the row unchanged, and since
					// the flag is already cleared no later update fills it in.
					default:
						return;
				}

				networkQualityImageView.SetImageDrawable(Resources.GetDrawable(drawableId));
				networkQualityImageView.Visibility = ViewStates.Visible;
				networkStatus.Text = Resources.GetString(messageId);
				networkStatus.Animation = Animations.FadeIn(1000L);
				networkStatus.Visibility = ViewStates.Visible;
			});
		}

		protected override void OnDestroy()
		{
			callService.UnregisterQualityUpdateHandler(HandleQualityUpdate);
			base.OnDestroy();
		}
	}
	[Activity]
	public class SettingsActivity : BaseActivity
	{
		private ISettingsManager settingsManager;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(2130968623);
			this.SetupActionBarLogo();
			SetupActivity();
		}

		private void SetupActivity()
		{
			settingsManager = IoC.Current.Resolve<ISettingsManager>();

			Switch displayNumberSwitch = FindViewById<Switch>(2131362076);
			displayNumberSwitch.Checked = settingsManager.DisplayMyNumber;
			// Each toggle writes straight back to settings whenever it changes, with no save step;
			// the initial Checked value is assigned before the handler is attached so that setting
			// it does not write back.
			displayNumberSwitch.CheckedChange += (s, e) => settingsManager.DisplayMyNumber = e.IsChecked;

			Switch evaluateQualitySwitch = FindViewById<Switch>(2131362080);
			evaluateQualitySwitch.Checked = settingsManager.EvaluateCallQuality;
			evaluateQualitySwitch.CheckedChange += (s, e) => settingsManager.EvaluateCallQuality = e.IsChecked;

			FindViewById<TextView>(2131362084).Text = settingsManager.PhoneNumber;
			// This row opens account sign-in.
			FindViewById<RelativeLayout>(2131361990).Click += (a, c) => StartActivity(typeof(OAuthWebviewActivity));
		}
	}
}
