using System;
using Lib.Common.Settings;
using System.Timers;

namespace Lib.Common
{
    /// <summary>
    /// This class implements the login layer between the application and the SDK.
    /// It ensures that the login mechanism works autonomously, trying to reconnect recurring.
    /// It also logs out the SDK when the application stays in the background for too long.
    /// </summary>
    public class TMSLoginService : ITMSLoginService
    {
        /// <summary>
        /// Dependencies are resolved from IoC in the constructor, so they must be registered before
        /// this service is created.
        /// </summary>
        private IGalvorioSDK galvorioSDK;
        private ITalbetorService talbetorService;

        //Required to keep track of if the user still wants to exist logged in, or wants to stay logged out.
        private bool KeepConnecting;
        //Required to check if the application is in foreground or background.
        private bool foreground;
        //Required to ensure that the reconnect mechanismn doesn't go into a forever running loop.
        private Timer reconnectTimer;
        //Required to check for a possible upgrade when the SDK is connected.
        private IUpgradeService upgradeService;
        //Logs out the SDK when the application stays in the background for too long.
        private Timer inactiveTimer;
        //Retries the login when the SDK stays in the connecting status.
        private Timer connectingTimeOutTimer;

        /// <summary>
        /// Written only by the login callback. Until the first callback it holds the enum's default
        /// value, so callers should not treat it as a real SDK status before then.
        /// </summary>
        public LoginCallbackStatus SDKLoginStatus
        {
            get;
            private set;
        }

        /// <summary>
        /// The constructor only builds the timers. Nothing connects until SDKLogin is called.
        /// </summary>
        public TMSLoginService()
        {
            galvorioSDK = IoC.Current.Resolve<IGalvorioSDK>();
            talbetorService = IoC.Current.Resolve<ITalbetorService>();
            upgradeService = IoC.Current.Resolve<IUpgradeService>();

            //We're currently always in foreground, because we can never be started in the background.
            foreground = true;

            //Instantiate the reconnect mechanism.
            reconnectTimer = new Timer();
            // After a qualifying disconnect the next login attempt waits 3 seconds. Because
            // AutoReset is off, this is one attempt per disconnect, not a loop.
            reconnectTimer.Interval = 3000; //3 seconds.
            reconnectTimer.Elapsed += new ElapsedEventHandler(ReconnectTimer_Elapsed);
            reconnectTimer.AutoReset = false; //The timer will only fire once after being started. Then should be started again.


            connectingTimeOutTimer = new Timer();
            // The first CONNECTING timeout is 3 seconds. Any retry, CONNECTED or DISCONNECTED
            // callback raises it to 7 seconds, and nothing here lowers it again.
            connectingTimeOutTimer.Interval = 3000; //3 seconds.
            connectingTimeOutTimer.AutoReset = false; //The timer will only fire once after being started. Then should be started again.
            connectingTimeOutTimer.Elapsed += ConnectingTimeOutTimer_Elapsed;
        }

        /// <summary>
        /// Runs on a timer thread. It only acts if the SDK is still CONNECTING; otherwise a
        /// callback has already moved the status on.
        /// </summary>
        private void ConnectingTimeOutTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if(SDKLoginStatus == LoginCallbackStatus.CONNECTING)
            {
                Logger.Writeline("Retrying SDK login");
                // Later retries wait 7 seconds instead of 3, so the SDK gets more time before the
                // next logout and login.
                connectingTimeOutTimer.Interval = 7000;
                // Logging out first stops a half-finished login before a fresh one starts.
                galvorioSDK.Logout();
                Connect();
            }
        }
        /// <summary>
        /// Fires once per Start. Another attempt happens only if a new DISCONNECTED callback
        /// restarts the timer.
        /// </summary>
        private void ReconnectTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Connect();
        }

        public void SDKLogin()
        {
            //Create user agent.
            galvorioSDK.InitUserAgent();

            //Keep connecting to to reconnect mechanism can work.
            KeepConnecting = true;
            //Fire off a thread that can safely do the login request.
            System.Threading.ThreadPool.QueueUserWorkItem(e =>
            {
                // Connect runs on the thread pool, so the caller never waits on the SDK login.
                Connect();
            });

        }

        /// <summary>
        /// The callback is registered on every attempt. Whether repeats add duplicate handlers
        /// depends on the SDK; the mock's HashSet keeps equal delegates only once.
        /// </summary>
        private void Connect()
        {
            //Register the handler that will receive the login result.
            galvorioSDK.RegisterLoginCallback(HandleSDKLoginCallback);

            //Check if we aren't already in the connected status (which could have been set in the meanwhile).
            //Just to be sure... no use to try and login again if already logged in.
            if (SDKLoginStatus != LoginCallbackStatus.CONNECTED)
            {
                // "+32" is passed separately and stripped from the account. For example,
                // "+3221234567" becomes "21234567". Replace removes every occurrence, not just the
                // prefix.
                Logger.Writeline("Logging in");
                //Trigger SDK login.
                galvorioSDK.Login("+32", talbetorService.ImsAccount.Replace("+32", ""), talbetorService.ImsPassword);
            }
        }

        /// <summary>
        /// May be called on any SDK or thread-pool thread.
        /// </summary>
        private void HandleSDKLoginCallback(LoginCallbackResult result)
        {
            Logger.Writeline("Received logincallback " + result.Status.ToString() + ", reason: " + result.Reason.ToString());

            // The status is stored before branching, so the timer handlers and EnteredForeground
            // see the latest value.
            SDKLoginStatus = result.Status;

            if (result.Status == LoginCallbackStatus.CONNECTED)
            {
                // The upgrade check only runs while the app is in the foreground.
                if (AppDirector.Foreground)
                {
                    upgradeService.CheckUpgradeStatus();
                }

                // Once connected, the pending connecting retry is cancelled.
                connectingTimeOutTimer.Stop();
                connectingTimeOutTimer.Interval = 7000;
            }
            else if (result.Status == LoginCallbackStatus.DISCONNECTED)
            {
                connectingTimeOutTimer.Interval = 7000;
                
                //Stop the reconnect timer; it is only started again when a reconnect is needed.
                reconnectTimer.Stop();

                //Check if we're not connected because of some reason that needs to result in a new login.
                if ((result.Reason == LoginCallbackReason.NULL ||
                    result.Reason == LoginCallbackReason.CONNCET_ERR || 
                    result.Reason == LoginCallbackReason.SRV_FORCE_LOGOUT ||
                    result.Reason == LoginCallbackReason.UNKNOWN
                    ) && foreground == true && KeepConnecting == true && talbetorService.NeedsProvisioning == false)
                {
                    //Implement a recurring mechanism.
                    reconnectTimer.Start();
                }
            }
            else if(result.Status == LoginCallbackStatus.CONNECTING)
            {
                // Stop then Start restarts the countdown, so the timeout runs from the most recent
                // CONNECTING callback.
                connectingTimeOutTimer.Stop();
                connectingTimeOutTimer.Start();
            }
        }

        /// <summary>
        /// Explicitly ask for logout, and prevent that a logout resulting in a relogin happens.
        /// </summary>
        public void Logout(bool stayLoggedOut = true)
        {
            //Prevent the timer that keeps trying to reconnect, that implements the recurring mechanism, from being started.
            KeepConnecting = !stayLoggedOut;

            //In case of an explicit logout, the software has to be provisioned again when the next login is made.
            if (stayLoggedOut)
            {
                // NeedsProvisioning set to true also blocks the automatic reconnect in the
                // DISCONNECTED branch until provisioning clears it.
                talbetorService.NeedsProvisioning = true;
            }

            //Actually trigger the SDK to logout.
            galvorioSDK.Logout();
        }

        /// <summary>
        /// Only a DISCONNECTED status triggers a reconnect here. CONNECTING or CONNECTED is left to
        /// the existing flow.
        /// </summary>
        public void EnteredForeground()
        {
            foreground = true;
            //Cancel the pending inactivity logout.
            ResetInactiveTimer();

            //Retry logging in if not connected.
            if (SDKLoginStatus == LoginCallbackStatus.DISCONNECTED && KeepConnecting == true)
            {
                Connect();
            }
        }

        /// <summary>
        /// Each call replaces any earlier inactivity timer, so a repeated background notification
        /// does not stack logouts.
        /// </summary>
        public void EnteredBackground()
        {
            //The app entered the background. Start the inactivity timer.
            foreground = false;
            //Cancel a possibly pending inactivity timer first.
            ResetInactiveTimer();

            //Set up the inactive timer.
            inactiveTimer = new Timer(Constants.InactiveLogoutTreshold * 60 * 1000);
            // The threshold is in minutes. For example, 15 becomes 15 * 60 * 1000 = 900000 ms.
            inactiveTimer.Elapsed += InactiveTimer_Elapsed;
            inactiveTimer.AutoReset = false;

            //Start the timer which will logout the application when it runs out.
            inactiveTimer.Start();
        }
        /// <summary>
        /// Stops and discards the inactivity timer, if any.
        /// </summary>
        private void ResetInactiveTimer()
        {
            //In some situaties, the foreground/background delegate methods are called twice.
            //This can cause in a logout.
            //So intercept this situation.
            if (inactiveTimer != null)
            {
                // Stopping it before dropping the reference keeps the old instance from firing
                // after it is discarded.
                inactiveTimer.Stop();

                inactiveTimer = null;
            }
        }

        /// <summary>
        /// Called when the application has been in the background for too long.
        /// </summary>
        private void InactiveTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            //Logout the softphone.
            Logger.Writeline("Inactive! Logging out...");
            // KeepConnecting is left unchanged. The DISCONNECTED callback does not restart the
            // reconnect timer because foreground is false, and EnteredForeground reconnects later.
            galvorioSDK.Logout();
        }
    }
}
