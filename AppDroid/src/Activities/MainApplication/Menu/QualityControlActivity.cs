/*
 * Runs a connectivity check screen in three stages: Wi-Fi, internet reachability, then call
 * network quality. Each later row is revealed only when the stage before it passes. OnCreate
 * resolves the services, SetupView hides the later rows, and CheckWifi starts the chain. The
 * internet probe runs on a thread-pool worker and posts its results back with RunOnUiThread, which
 * then calls CheckWifiQuality on the UI thread. The quality stage registers a callback with the
 * call service and shows the first result other than UNKNOWN; OnDestroy removes that callback.
 */
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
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

		/// <summary>
		/// Set just before StartQualityCheck and cleared by the first accepted update, so any later
		/// updates are ignored and only one quality result is drawn.
		/// </summary>
		private bool waitingForQualityCheck;

		/// <summary>
		/// Services are resolved before CheckWifi, which starts the chain that uses them. SetupView
		/// must follow SetContentView because FindViewById searches the inflated layout.
		/// </summary>
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			settingsManager = IoC.Current.Resolve<ISettingsManager>();
			callService = IoC.Current.Resolve<ICallService>();
			connectionManager = IoC.Current.Resolve<IConnectionManager>();
			loginService = IoC.Current.Resolve<ITMSLoginService>();
			SetContentView(Resource.Layout.QualityControl);
			this.SetupActionBarLogo();
			SetupView();
			CheckWifi();
		}

		private void SetupView()
		{
			progressBar = FindViewById<ProgressBar>(Resource.Id.networkProgressbar);
			internetProgressbar = FindViewById<ProgressBar>(Resource.Id.internetProgressbar);
			wifiConnectionImageView = FindViewById<ImageView>(Resource.Id.wifiConnectionImageView);
			internetAccessImageView = FindViewById<ImageView>(Resource.Id.internetAccessImageView);
			networkQualityImageView = FindViewById<ImageView>(Resource.Id.networkQualityImageView);
			internetView = FindViewById<RelativeLayout>(Resource.Id.internetView);
			networkView = FindViewById<RelativeLayout>(Resource.Id.networkView);
			networkStatus = FindViewById<TextView>(Resource.Id.networkStatus);
			wifiStatus = FindViewById<TextView>(Resource.Id.wifiStatus);
			internetConnectionStatus = FindViewById<TextView>(Resource.Id.internetConnectionStatus);
			internetSeperator = FindViewById<View>(Resource.Id.internetSeperator);
			networkSeperator = FindViewById<View>(Resource.Id.networkSeperator);

			// The later rows and all status texts start hidden; each stage reveals its own views
			// when it finishes.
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
			// On success the internet row and its spinner are shown, and CheckInternet runs on a
			// pool thread, so that method changes views only inside RunOnUiThread.
			if (settingsManager.HasWifi())
			{
				wifiConnectionImageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.quality_pass));
				internetView.Visibility = ViewStates.Visible;
				internetProgressbar.Visibility = ViewStates.Visible;
				wifiStatus.Visibility = ViewStates.Invisible;
				ThreadPool.QueueUserWorkItem(o => CheckInternet());
				return;
			}

			// On failure the chain stops here: the internet and quality rows stay hidden and no
			// further check runs.
			wifiConnectionImageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.quality_fail));
			wifiStatus.Animation = Animations.FadeIn(1000L);
			wifiStatus.Text = Resources.GetString(Resource.String.qualitycontrol_no_connection);
			wifiStatus.Visibility = ViewStates.Visible;
			internetSeperator.Visibility = ViewStates.Invisible;
			networkSeperator.Visibility = ViewStates.Invisible;
		}

		private void CheckInternet()
		{
			// Internet passes only if the probe succeeds and no captive portal is detected. For
			// example, a successful probe behind a captive portal still takes the fail branch and
			// shows the captive-portal text.
			if (settingsManager.CheckInternet() && !connectionManager.IsBehindCaptivePortal)
			{
				RunOnUiThread(() =>
				{
					internetAccessImageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.quality_pass));
					internetAccessImageView.Visibility = ViewStates.Visible;
					networkView.Animation = Animations.FadeIn(1000L);
					networkView.Visibility = ViewStates.Visible;
					networkSeperator.Visibility = ViewStates.Visible;
					internetProgressbar.Visibility = ViewStates.Invisible;
					// Called inside the UI-thread action, so the quality stage's view changes and
					// handler registration happen on the UI thread.
					CheckWifiQuality();
				});
				return;
			}

			RunOnUiThread(() =>
			{
				internetProgressbar.Visibility = ViewStates.Invisible;
				internetAccessImageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.quality_fail));
				internetAccessImageView.Visibility = ViewStates.Visible;
				// The captive-portal message takes precedence over the generic no-connection
				// message.
				if (connectionManager.IsBehindCaptivePortal)
				{
					internetConnectionStatus.Text = Resources.GetString(Resource.String.qualitycontrol_captive_portal);
				}
				else
				{
					internetConnectionStatus.Text = Resources.GetString(Resource.String.qualitycontrol_no_connection);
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
			// The quality check needs the SDK login status to be CONNECTED. Otherwise a
			// not-logged-in failure is shown and no handler is registered.
			if (loginService.SDKLoginStatus != LoginCallbackStatus.CONNECTED)
			{
				progressBar.Visibility = ViewStates.Invisible;
				networkQualityImageView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.quality_fail));
				networkQualityImageView.Visibility = ViewStates.Visible;
				networkStatus.Text = Resources.GetString(Resource.String.qualitycontrol_not_logged_in);
				networkStatus.Animation = Animations.FadeIn(1000L);
				networkStatus.Visibility = ViewStates.Visible;
				return;
			}

			// The handler is registered before StartQualityCheck so the callback is in place when
			// the check begins.
			callService.RegisterQualityUpdateHandler(HandleQualityUpdate);
			waitingForQualityCheck = true;
			callService.StartQualityCheck();
		}

		private void HandleQualityUpdate(NetworkQuality quality)
		{
			// UNKNOWN updates are skipped and the screen keeps waiting. The first known value
			// clears the flag before its view changes are posted with RunOnUiThread.
			if (!waitingForQualityCheck || quality == NetworkQuality.UNKNOWN)
			{
				return;
			}

			waitingForQualityCheck = false;
			RunOnUiThread(() =>
			{
				progressBar.Visibility = ViewStates.Invisible;

				int drawableId;
				int messageId;
				// Only GOOD gets the pass icon. BAD, UDP_BLOCKED and MEDIOCRE show the fail icon
				// with the bad, poor and average messages. Any other value returns after hiding
				// the spinner, with the flag already cleared, so no result is ever shown.
				switch (quality)
				{
					case NetworkQuality.BAD:
						drawableId = Resource.Drawable.quality_fail;
						messageId = Resource.String.qualitycontrol_quality_bad;
						break;
					case NetworkQuality.UDP_BLOCKED:
						drawableId = Resource.Drawable.quality_fail;
						messageId = Resource.String.qualitycontrol_quality_poor;
						break;
					case NetworkQuality.MEDIOCRE:
						drawableId = Resource.Drawable.quality_fail;
						messageId = Resource.String.qualitycontrol_quality_average;
						break;
					case NetworkQuality.GOOD:
						drawableId = Resource.Drawable.quality_pass;
						messageId = Resource.String.qualitycontrol_quality_good;
						break;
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
			// Runs on every destroy, including when CheckWifiQuality never registered the handler
			// because Wi-Fi, internet or login failed.
			callService.UnregisterQualityUpdateHandler(HandleQualityUpdate);
			base.OnDestroy();
		}
	}
}
