/*
 * Coordinates app startup, the choice of first screen, and foreground and background changes by
 * calling the resolved services in a fixed order. StartApp runs one-time initialization, guarded
 * by the static Initialized flag. It also marks the instance as launching when no provisioning is
 * needed. FinishLaunchingApp consumes that mark to log in to the SDK and start the quality,
 * captive portal and country checks. hasConnectedOnce links first-run setup in Init to the SDK
 * login callback, which realigns the accepted terms version on the first connection.
 */
using Lib;
using Lib.Common.Contracts;
using Lib.Common.Settings;
using Lib.Common.Provisioning;
using Lib.Common.DMS;
using Lib.Common;

namespace Lib.Common
{
    public class AppDirector : IAppDirector
    {

        private IProvisioningService   provisioningService;
        private INavigator             navigator;
        private IDMSService            dmsService;
        private IGalvorioSDK           galvorioSDK;
        private ITalbetorService       talbetorService;
        private ISettingsManager       settingsmanager;
        private ISpecialNumberManager  specialNumberManager;
        private ITermsManager          termsManager;
        private ITMSLoginService       loginService;
        private ICallService           callservice;
        private IInstallService        installService;
        private IConnectionManager     connectionManager;
        private IUpgradeService        upgradeService;
        /// <summary>
        /// False after a first-run Init and set by the first CONNECTED login callback; while it is
        /// false, that callback replaces the 0.0 accepted terms version that first-run setup
        /// stores.
        /// </summary>
        private bool                   hasConnectedOnce;
        /// <summary>
        /// Set by StartApp only when no provisioning is needed, and cleared by FinishLaunchingApp,
        /// so each set runs the launch steps at most once.
        /// </summary>
        private bool                   launching;

        public static bool Foreground { get; set; } // static is a temporary fix until we can figure out how to handle ApplicationDidEnterBackground.

        /// <summary>
        /// Static, so the initialization in StartApp runs at most once even if several AppDirector
        /// instances are created.
        /// </summary>
        public static bool Initialized { get; private set; }

        public LoginCallbackStatus SDKLoginStatus { get; private set; }
        public bool                KeepConnecting { get; private set; }

        /// <summary>
        /// Resolves every collaborator from the shared container before any lifecycle method runs.
        /// </summary>
        public AppDirector()
        {
            // Dependency Injection!
            loginService = IoC.Current.Resolve<ITMSLoginService>();
            settingsmanager = IoC.Current.Resolve<ISettingsManager>();
            provisioningService = IoC.Current.Resolve<IProvisioningService>();
            navigator           = IoC.Current.Resolve<INavigator>();
            dmsService          = IoC.Current.Resolve<IDMSService>();
            galvorioSDK         = IoC.Current.Resolve<IGalvorioSDK>();
            talbetorService     = IoC.Current.Resolve<ITalbetorService>();
            specialNumberManager = IoC.Current.Resolve<ISpecialNumberManager>();
            termsManager        = IoC.Current.Resolve<ITermsManager>();
            callservice         = IoC.Current.Resolve<ICallService>();
            installService      = IoC.Current.Resolve<IInstallService>();
            connectionManager   = IoC.Current.Resolve<IConnectionManager>();
            upgradeService      = IoC.Current.Resolve<IUpgradeService>();

            launching = false;
        }

        /// <summary>
        /// Call this before FinishLaunchingApp, which does nothing unless launching was set here.
        /// Example: with NeedsProvisioning true, launching stays false, so SDK login and the checks
        /// are skipped.
        /// </summary>
        public void StartApp()
        {
            // Init SDK stuff at start of app.
            if(!Initialized) {
                Init();
                provisioningService.Init();
                Initialized = true;
            }

            // Are we status Launched on provisioning service?
            if(!provisioningService.NeedsProvisioning) {
                launching = true;
            }
        }

        /// <summary>
        /// Shows the main talbetor screen or the login screen.
        /// </summary>
        public void ShowMainScreen()
        {
            // The order of the branches sets the priority: a pending forced upgrade is shown even
            // when provisioning is still needed.
            if (talbetorService.MustUpgrade) {
                navigator.ShowForcedUpdateScreen();
            } else if (provisioningService.NeedsProvisioning) {
                navigator.ShowSSOLoginScreen();
            } else {
                navigator.ShowMainApp();
            }
        }

        /// <summary>
        /// Finish the launching process.
        /// </summary>
        public void FinishLaunchingApp()
        {
            // Clearing launching first makes repeated calls no-ops until StartApp sets it again.
            if(launching) {
                launching = false;
                Foreground = true;
                CheckForceWifi();
                specialNumberManager.CheckUpdatedSpecialNumberList();
                loginService.SDKLogin();
                galvorioSDK.DisplayMyPhonenumber(settingsmanager.DisplayMyNumber);
                    
                callservice.StartQualityCheck();
                connectionManager.StartCaptivePortalCheck();
                connectionManager.StartCountryCheck();
            }
        }

        /// <summary>
        /// Allows every network while provisioning is still needed and restricts traffic to Wi-Fi
        /// once it is done; each completed launch calls this.
        /// </summary>
        public void CheckForceWifi()
        {
            if(provisioningService.NeedsProvisioning) {
                connectionManager.SetAllNetworksAllowed();
            } else {
                connectionManager.SetWifiOnlyAllowed();
            }
        }

        private void Init()
        {
            galvorioSDK = IoC.Current.Resolve<IGalvorioSDK>();
            // The SDK is initialized before the login callback is registered on it.
            galvorioSDK.InitSDK();
            galvorioSDK.RegisterLoginCallback(HandleSDKLoginCallback);

            // Read before the first-run setup below, so a fresh install starts with
            // hasConnectedOnce false.
            hasConnectedOnce = !talbetorService.IsFirstRun;
            if(talbetorService.IsFirstRun) {
                talbetorService.NeedsProvisioning = true;
                settingsmanager.DisplayMyNumber = true;
                settingsmanager.EvaluateCallQuality = true;
                termsManager.SetDiskVersion(talbetorService.TCVersion);
                // The accepted version stays 0.0 until the first CONNECTED callback calls
                // FixAcceptedVersionToTMSVersion.
                termsManager.SetAcceptedVersion("0.0");
                installService.RunInstallationTasks();
            }

            Logger.Writeline("Init done");

            // Check if we have upgraded code
            if(talbetorService.LastRunAppVersion != talbetorService.AppVersion) {
                // upgraded!
                talbetorService.MustUpgrade = false;
                talbetorService.ShowingUpgradeScreen = false;
            }

            // Stored after the comparison, so the next start compares equal and leaves the upgrade
            // flags alone until the version changes again. Example: if the last run was 1.2 and
            // the app is now 1.3, MustUpgrade and ShowingUpgradeScreen are cleared and then 1.3 is
            // saved.
            talbetorService.LastRunAppVersion = talbetorService.AppVersion;

            upgradeService.CheckUpgradeStatus();
        }

        private void HandleSDKLoginCallback(LoginCallbackResult result)
        {
            // Only CONNECTED counts; any other status leaves hasConnectedOnce unchanged.
            if(result.Status == LoginCallbackStatus.CONNECTED) {
                if(!hasConnectedOnce) {
                    termsManager.FixAcceptedVersionToTMSVersion();
                }
                hasConnectedOnce = true;
            }
        }

        public void EnteredForeground()
        {
            Logger.Writeline("Entered foreground");
            Foreground = true;
            loginService.EnteredForeground();
            galvorioSDK.EnterForeground();
            upgradeService.CheckUpgradeStatus();
            // The terms, quality, captive portal, country and special-number checks run only on
            // provisioned devices.
            if(!provisioningService.NeedsProvisioning) {
                termsManager.CheckUpdatedTermsAndConditions(true, null);
                callservice.StartQualityCheck();
                connectionManager.StartCaptivePortalCheck();
                connectionManager.StartCountryCheck();
                specialNumberManager.CheckUpdatedSpecialNumberList();
            }
        }

        public void EnteredBackground()
        {
            Logger.Writeline("Entered background");
            Foreground = false;
            // During an active call, the SDK and the login service stay in foreground mode and the
            // quality check keeps running, but Foreground is still set to false.
            if (callservice != null && !callservice.CallActive) {
                galvorioSDK.EnterBackground();
                loginService.EnteredBackground();
                callservice.StopQualityCheck();
            }
        }

    }
}
