/*
 * Fills the IoC container with the Android implementations of the app's services and managers.
 * MockProvisioningBehavior runs first: it sets the static MockBehavior switches and then chooses
 * between mock and real login, DMS and STUN-checker services from them. Most entries are type
 * registrations. The database manager, the navigator and the call service are registered with
 * instances built here. MockSettings runs last because it resolves registered services to seed
 * their settings.
 */
using Lib.Common;
using Lib.Droid;
using Lib.Droid.Permissions;
using App.Droid.Activities.Provisioning;
using App.Droid.Activities.DeviceManagement;
using App.Droid.Activities.MainApplication;
using App.Droid.Widgets;
using Lib.Common.Login;
using Lib.Common.Mock;
using Lib.Common.Provisioning;
using Lib.Common.Contracts;
using Lib.Common.Calling;
using Lib.Common.Settings;
using Lib.Common.DMS;
using Lib.Droid.Managers;
using App.Droid.Utilities;

namespace App.Droid
{
	public static class Bootstrap
	{
		/// <summary>
		/// MainApplication.Initialize calls this before it resolves anything from the container.
		/// </summary>
		public static void Register()
		{
			// Set up mock data before loading anything else that potentially uses the mock data.
			MockProvisioningBehavior();

			// GALVORIO
			IoC.Current.Register<IGalvorioSDK, AndroidGalvorioSDK>();
			// UPGRADE
			IoC.Current.Register<IUpgradeService, AndroidUpgradeService>();
            // WIFI
            IoC.Current.Register<IWifiHelper, AndroidWifiHelper>();

            IoC.Current.Register<ISnackbarHelper, SnackbarHelper>();
            IoC.Current.Register<IPermissionManager, PermissionManager>();
            IoC.Current.Register<ITMSLoginService, TMSLoginService>();

            // Services
            IoC.Current.Register<ISensorService, AndroidSensorService>();
            IoC.Current.Register<IAudioQoSService, AudioQoSService>();
            IoC.Current.Register<ITranslationService, AndroidTranslationService>();

            // Managers
		    IoC.Current.Register<ITermsManager, AndroidTermsManager>();
            IoC.Current.Register<IContactsProvider, AndroidContactsProvider>();
		    IoC.Current.Register<IConfigurationManager, AndroidConfigurationManager>();
			IoC.Current.Register<ISettingsManager, AndroidSettingsManager>();
			IoC.Current.Register<IAndroidSoundPlayer, AndroidSoundPlayer>();
            IoC.Current.Register<IDeviceManager, AndroidDeviceManager>();
            IoC.Current.Register<IConnectionManager, AndroidConnectionManager>();
            IoC.Current.Register<ITalbetorService, AndroidTalbetorService>();
            IoC.Current.Register<IInstallService, AndroidInstallService>();
            IoC.Current.Register<IDMSHTTPService, Lib.Common.Provisioning.DMSHTTPService>();
            IoC.Current.Register<ISpecialNumberManager, Lib.Common.DMS.SpecialNumberManager>();


            // The DatabaseManager is constructed here, during Register, and that instance is
            // handed to the container.
            IoC.Current.Register<IDatabaseManager, DatabaseManager>(new DatabaseManager());
		    // The navigator carries the activity type for each screen role; see SetupNavigator.
		    IoC.Current.Register<INavigator, AndroidNavigator>(SetupNavigator());
            IoC.Current.Register<IProvisioningService, ProvisioningService>();
            // The call service receives the activity types for the in-call screen and the call
            // rating screen when it is constructed.
            IoC.Current.Register<ICallService, AndroidCallService>(new AndroidCallService(typeof(CallViewActivity), typeof(CallRatingActivity)));
            IoC.Current.Register<IAppDirector, AppDirector>();

            // Must run after ISettingsManager, ITalbetorService and ITermsManager are registered,
            // since it resolves all three.
            MockSettings();
		}
			
        /// <summary>
        /// Maps each navigation target to an activity type. SSOLoginScreen and
        /// SettingsSSOLoginScreen both open OAuthWebviewActivity.
        /// </summary>
        static AndroidNavigator SetupNavigator()
		{
			return new AndroidNavigator
			{
                MainActivity = typeof(MainActivity),
                SSOLoginScreen = typeof(OAuthWebviewActivity),
                LandLineSelectScreen = typeof(ProvisioningChooseLandLineActivity),
                LinkingNotPossibleScreen = typeof(ProvisioningLinkingNotPossibleActivity),
                LinkingUnsuccessfulScreen = typeof(ProvisioningLinkingUnsuccessfulActivity),
                LinkConfirmedScreen = typeof(ProvisioningLinkingConfirmedActivity),
                SMSCodeScreen = typeof(ProvisioningConfirmSmsActivity),
                UnlinkScreen = typeof(UnlinkAppManagementActivity),
                RegistrationCompleteScreen = typeof(ProvisioningRegistrationCompleteActivity),
                TermsAndConditionsScreen = typeof(ProvisioningTermsAndConditionsActivity),
                UnlinkSuccessfulScreen = typeof(UnlinkedAppSuccessfulActivity),
                BusyScreen = typeof(BusyScreenActivity),
                SettingsSSOLoginScreen = typeof(OAuthWebviewActivity),
                UpgradeScreen = typeof(UpdateActivity),
                EnterPhoneNumberScreen = typeof(ProvisioningMobileNumberLoginActivity)
			};
		}

		/// <summary>
		/// Seeds values on the resolved services. It sets the customer service URL and gives
		/// TCVersion a default when it is null or empty. Only when DMSImplementation is MOCK does
		/// it fill fixed IV and passphrase values and set the account state for the selected mock
		/// flow.
		/// </summary>
		static void MockSettings()
		{
			IoC.Current.Resolve<ISettingsManager>().AlnotiaCustomerServiceURL = "https://www.alnotia.be/nl/klantenservice/";
		    var talbetorService = IoC.Current.Resolve<ITalbetorService>();

            // An existing TCVersion is kept; only a missing one gets the default.
            if(string.IsNullOrEmpty(talbetorService.TCVersion)) {
                talbetorService.TCVersion = "1.5";
		    }

		    if (MockBehavior.DMSImplementation == DMSImplementation.MOCK)
		    {
		        talbetorService.PrivateIV = "0123456789ABCDEF";
		        talbetorService.PrivatePassphrasePart = "ABCDEF0123456789";

		        // The flow switch decides whether the mock app starts unprovisioned or already
		        // provisioned with test credentials.
		        if (MockBehavior.Flow == Flow.PROVISIONING)
		        {
		            talbetorService.ImsAccount = ""; //Empty mobilenumber so the app is unprovisioned	
                    talbetorService.ImsPassword = "";
		            talbetorService.NeedsProvisioning = true;
		        }
		        else
		        {
                    // Test login
		            talbetorService.ImsAccount = "test";
                    talbetorService.ImsPassword = "test";
                    //Already provisioned so mock will skip provisioning screens
		            talbetorService.NeedsProvisioning = false;

                    //Changed app version while testing so doesn't count as an update
		            talbetorService.LastRunAppVersion = talbetorService.AppVersion;
                    IoC.Current.Resolve<ITermsManager>().TermsAndConditionsFix = true;	
                }
            }
		}

		/// <summary>
		/// Sets every MockBehavior switch, then registers the login, DMS and STUN-checker services
		/// according to DMSImplementation. MockSettings later reads the same static values.
		/// </summary>
		static void MockProvisioningBehavior()
		{
			MockBehavior.Flow = Flow.PROVISIONING;
			MockBehavior.SSOLoginResponseStatus = Lib.Common.Login.SSOLoginResponseStatus.SUCCESSFUL;
			MockBehavior.LinkDeviceResponseStatus = Lib.Common.Enums.ResponseStatus.SUCCESS;
			MockBehavior.LinkDeviceResponseErrorCode = "WRONG_CODE";
			MockBehavior.TermsAndConditionsVersion = "2.0";
            MockBehavior.DMSImplementation = DMSImplementation.REAL;
			MockBehavior.LogStatusResponse = LogStatus.SUCCESS;
			MockBehavior.HasFreePhoneEurope = true;
			MockBehavior.StunCheckQuality = NetworkQuality.GOOD;
			MockBehavior.SipCause = 0;
		    MockBehavior.UpdateAvailable = true;
		    MockBehavior.UpdateUrl = "http://www.test.com";
		    MockBehavior.ForceUpdate = true;

			// DMSImplementation was just set to REAL, so the else branch runs and the real
			// services are registered.
			if (MockBehavior.DMSImplementation == DMSImplementation.MOCK)
			{
				// MockSSOLoginService, MockDMSService, MockStunCheckerService
                IoC.Current.Register<ISSOLoginService, MockSSOLoginService>();
                IoC.Current.Register<IDMSService, MockDMSService>();
			    IoC.Current.Register<IStunCheckerService, MockStunCheckerService>();
			}
			else
			{
                IoC.Current.Register<ISSOLoginService, SSOLoginService>();
                IoC.Current.Register<IDMSService, DMSService>();
                IoC.Current.Register<IStunCheckerService, StunCheckerService>();
			}
		}
	}
}
