/*
 * Application entry point. On creation it sets up crash reporting and the default font, registers
 * the lifecycle handler and the broadcast receivers, and logs every non-loopback address of each
 * non-loopback network interface. Service registration and app start are in the separate static
 * Initialize. Initialize runs Bootstrap, resolves the database manager to preload SQLite, and then
 * starts the app director, finishes launching and enters the foreground, in that order.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using Calligraphy;
using Xamarin;
using Lib.Common;
using Lib.Droid;
using App.Droid.Recievers;
using App.Droid.Extensions;
using App.Droid.Activities.Provisioning;
using Java.Net;
using Android.Net;
using Android.Net.Wifi;
using System.Net;
using System.Collections.Generic;

namespace App.Droid
{
	[Application(Label = "Talbetor", ResizeableActivity = false, Theme = "@style/AppTheme")]
	public class MainApplication : GalvorioRCSApplication
	{
		/// <summary>
		/// This constructor lets the Xamarin runtime create the managed wrapper for the Java
		/// application object.
		/// </summary>
		protected MainApplication(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}


		public override void OnCreate()
		{
			base.OnCreate();

			Logger.Writeline("Launching MainApplication");

		    Insights.Initialize("YOUR_INSIGHTS_API_KEY", Android.App.Application.Context, false);

            AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;

		    CalligraphyConfig.InitDefault(new CalligraphyConfig.Builder()
		        .SetDefaultFontPath("fonts/Omnes-Regular.otf")
		        .SetFontAttrId(Resource.Attribute.fontPath)
		        .Build());

			// One handler instance receives both the activity lifecycle callbacks and the
			// trim-memory callbacks, which it needs to pair background and foreground transitions.
			var handler = new ApplicationLifecycleHandler ();
			RegisterActivityLifecycleCallbacks(handler);
			RegisterComponentCallbacks(handler);

			RegisterBroadcastRecievers();

			// Logging any network information
			var ipAdresses = new List<IPAddress>();
			// Walks every interface and every address on it, and logs each address as v6 or v4
			// according to its Java type.
			Java.Util.IEnumeration networkInterfaces = NetworkInterface.NetworkInterfaces;
			while (networkInterfaces.HasMoreElements)
			{
				var networkInterface = (NetworkInterface)networkInterfaces.NextElement();
				if (networkInterface.IsLoopback == false)
				{
					var inetAddresses = networkInterface.InetAddresses;
					while (inetAddresses.HasMoreElements)
					{
						var inetAddress = (InetAddress)inetAddresses.NextElement();
						if (inetAddress.IsLoopbackAddress == false)
						{
							if (inetAddress is Inet6Address)
							{
								Logger.Writeline("Found v6 adress: " + inetAddress.HostAddress);
							}
							else
							{
								Logger.Writeline("Found v4 adress: " + inetAddress.HostAddress);
							}

							// A scoped address such as "fe80::1%wlan0" may not parse; it is left out.
							IPAddress iPAddress;
							if (IPAddress.TryParse(inetAddress.HostAddress, out iPAddress))
							{
								ipAdresses.Add(iPAddress);
							}
						}
					}
				}
			}

			ipAdresses = null;

			// END Logging any network information
		}

		public static void Initialize()
		{
			Logger.Writeline("Launching app");

			Bootstrap.Register();

			Logger.Writeline("Bootstrapping done");

			// SQLite ends up taking a long time to load, so let's do this at app launch instead of when its needed.
			Logger.Writeline("Starting sqlite preload");
			// This instance was already built during Bootstrap.Register and is only resolved here.
			IDatabaseManager databaseManager = IoC.Current.Resolve<IDatabaseManager>();
			Logger.Writeline("Sqlite preload done");

		    var appDirector = IoC.Current.Resolve<IAppDirector>();

            Logger.Writeline("Starting app in appdirector");
            appDirector.StartApp();

			Logger.Writeline("Done starting app, finishing launching now...");
			appDirector.FinishLaunchingApp();

		    Logger.Writeline("Entering foreground");
			// At launch EnteredForeground is called directly. After that, the lifecycle handler
			// reports it only after a transition to the background.
			appDirector.EnteredForeground();

			Logger.Writeline("All done");

		}

        private void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
	        Exception exception = (Exception)e.ExceptionObject;

            Insights.Report(exception);

            // Only one level of inner exception is reported; deeper causes are not walked.
            if (exception.InnerException != null)
            {
                Insights.Report(exception.InnerException);
            }
        }
		
		void RegisterBroadcastRecievers()
		{
			// Each receiver is registered for its own action. Two separate
			// WifiQualityChangedReceiver instances cover the two Wi-Fi actions.
			new HeadsetBroadcastReceiver().Register(Intent.ActionHeadsetPlug);
			new IncomingCallListener().Register(Android.Telephony.TelephonyManager.ActionPhoneStateChanged);
			new WifiQualityChangedReceiver().Register(WifiManager.NetworkStateChangedAction);
			new WifiQualityChangedReceiver().Register(WifiManager.WifiStateChangedAction);
            new DisconnectCallReceiver().Register(Events.DisconnectCall);
		}

	}
}
