/*
 * Drives outgoing calls from number entry to hang-up, and keeps a network-quality state that
 * decides whether a call goes over Wi-Fi or is offered over the mobile line. CallNumber cleans and
 * routes the number, CheckQualityBeforeCalling chooses by the measured quality, and
 * SetupTalbetorCall places the SDK call and starts a 30-second connect timer. SDK status reports
 * then flow into CallStatusCallback, which starts the one-second duration timer on TALKING and
 * calls FinishCall on IDLE. FinishCall records the call and restarts quality checks. Two shared
 * fields carry quality: realNetworkQuality is the measured value, and currentNetworkQuality is
 * what subscribers see, which SDK login state can turn into UDP_BLOCKED or NOT_CONNECTED.
 */
using Lib.Common.Contracts;
using Lib.Common.DMS;
using Lib.Common.Enums;
using Lib.Common.Provisioning;
using Lib.Common.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Lib.Common.Calling
{
    /// <summary>
    /// Subclasses supply the platform UI and native-call hooks through the abstract members, and
    /// this class decides when each runs. Its state is touched from timer and thread-pool threads
    /// as well as from the SDK and UI callers.
    /// </summary>
    public abstract class CallService : ICallService
    {
        private ISettingsManager settingsManager;
        private IGalvorioSDK galvorioSDK;
        private ISpecialNumberManager specialNumberManager;
        protected INavigator navigator;
        private ITMSLoginService loginService;
        private IDeviceManager deviceManager;
        protected ITranslationService translator;
        private IStunCheckerService qualityCheckerService;
        private IAudioQoSService audioQoSService;
        private ISensorService sensorService;
        private ITalbetorService talbetorService;
        private IConnectionManager connectionManager;
        /// <summary>
        /// A HashSet, so registering the same delegate twice keeps one entry. SendQualityUpdate
        /// iterates over a copy of it.
        /// </summary>
        private HashSet<Action<NetworkQuality>> qualityCallbacks;
        private IDMSService dmsService;
        private HashSet<Action<int>> callDurationCallbacks;
        /// <summary>
        /// This is the value shown to subscribers. Unlike realNetworkQuality it can be UDP_BLOCKED
        /// (SDK logged in, Wi-Fi on, but the measurement found no connection) or NOT_CONNECTED (SDK
        /// not logged in).
        /// </summary>
        protected NetworkQuality currentNetworkQuality;
        /// <summary>
        /// Holds the last measured quality from STUN checks or audio QoS. It is forced to
        /// NO_CONNECTION without Wi-Fi and is UNKNOWN until a measurement arrives.
        /// </summary>
        protected NetworkQuality realNetworkQuality;
        private System.Timers.Timer callDurationTimer;
        private System.Timers.Timer inactiveCallTimer;
        /// <summary>
        /// Counts seconds of talk time. It is reset to 0 in SetupTalbetorCall and incremented on
        /// each 1000 ms tick of callDurationTimer, which only runs from the first TALKING status
        /// until FinishCall.
        /// </summary>
        private int callDuration;
        private DateTime callDate;
        private string currentPhoneNumber;
        private bool callTalking;
        /// <summary>
        /// Holds the latest SDK status. The connect timeout, the audio QoS handler and new status
        /// subscribers all read it.
        /// </summary>
        private CallStatus lastCallStatus;
        /// <summary>
        /// Set when the call goes on HOLD, so that the next audio QoS result is dropped once. It is
        /// then cleared.
        /// </summary>
        private bool ignoreFirstAudioQoSResult;
        private bool wifiEnabled;
        /// <summary>
        /// A one-shot action that HandleSensorChanged runs when the sensor reports enabled. Only
        /// the MEDIOCRE branch of CheckQualityBeforeCalling sets it.
        /// </summary>
        private Action proximityShouldStartAction;
        private Action hangupAction;
        private Action<bool> handoverAction;
        private object callLock;
        /// <summary>
        /// Becomes true when a handover to mobile starts. It suppresses the rating screen in
        /// FinishCall and lets HandleIncomingCallEnded resume or rate the call. It is cleared on
        /// TALKING, on call setup and in HandleIncomingCallEnded.
        /// </summary>
        private bool callWasHandover;
        private bool hasPlayedHandoverSound;
        /// <summary>
        /// When true, IDLE handling in CallStatusCallback does not send the call reports. It is set
        /// when a rating is expected and by AbortCallIfConnecting, which sends the reports itself.
        /// </summary>
        private bool WaitForRating;
        /// <summary>
        /// True only when the user ended the call through HangupCall. It makes FinishCall skip the
        /// hangup callback and the too-long notice, and SetupTalbetorCall resets it.
        /// </summary>
        private bool IsHangup;
        /// <summary>
        /// Records whether the last Wi-Fi call was set up while the shown quality was UDP_BLOCKED.
        /// </summary>
        private bool callSetupOnUdpBlocked;

        /// <summary>
        /// Compared with callDuration, which is in seconds, in CheckIfCallWasTooLong.
        /// </summary>
        private int CallTooLongTreshold = 3585;

        protected abstract void PlayHandoverSound();
        protected abstract void AddCallToRecentCalls(string phoneNumber, DateTime date, int duration, CallType callType);
        protected abstract void InitiateCallOnCallScreen(string phoneNumber);
        protected abstract void ConfirmCallingViaMobile(string phoneNumber);
        protected abstract void CallViaMobile(string phoneNumber);
        protected abstract void ShowCallRatingScreen();
        public abstract string GetVoiceMailNumber();
        public abstract string GetLastCalledNumber();
        /// <summary>
        /// Combined with ViaMobileEnabled to decide whether the handover button is shown.
        /// </summary>
        protected abstract bool IsAllowedToCallNative { get; }
        protected abstract bool IsMicrophoneEnabled { get; }
        protected abstract void ShowMicrophoneError();
        protected abstract void StartCallBackground();
        protected abstract void StopCallBackground();

        /// <summary>
        /// Holds the number from the last CallNumber with whitespace removed, and the mobile
        /// fallbacks in dialogs read it. The private currentPhoneNumber differs: it is set only
        /// when a Wi-Fi call setup starts, and that value is written to recent calls.
        /// </summary>
        public string CurrentPhoneNumber { get; set; }

        /// <summary>
        /// True from a successful SetupTalbetorCall until FinishCall. It blocks quality checks
        /// during a call and makes FinishCall record each call only once.
        /// </summary>
        public bool CallActive { get; private set; }

        /// <summary>
        /// Resolves every dependency from IoC.Current, so the container must be filled before a
        /// subclass is built. The constructor also registers this instance for SDK login, STUN
        /// quality, audio QoS and sensor callbacks. Both timers are created but not started.
        /// </summary>
        protected CallService()
        {
            lastCallStatus = CallStatus.CONNECTING;
            settingsManager = IoC.Current.Resolve<ISettingsManager>();
            galvorioSDK = IoC.Current.Resolve<IGalvorioSDK>();
            dmsService = IoC.Current.Resolve<IDMSService>();
            qualityCallbacks = new HashSet<Action<NetworkQuality>>();
            specialNumberManager = IoC.Current.Resolve<ISpecialNumberManager>();
            navigator = IoC.Current.Resolve<INavigator>();
            loginService = IoC.Current.Resolve<ITMSLoginService>();
            deviceManager = IoC.Current.Resolve<IDeviceManager>();
            translator = IoC.Current.Resolve<ITranslationService>();
            qualityCheckerService = IoC.Current.Resolve<IStunCheckerService>();
            audioQoSService = IoC.Current.Resolve<IAudioQoSService>();
            sensorService = IoC.Current.Resolve<ISensorService>();
            talbetorService = IoC.Current.Resolve<ITalbetorService>();
            connectionManager = IoC.Current.Resolve<IConnectionManager>();

            // The shown value starts as NOT_CONNECTED and the measured value as UNKNOWN, until the
            // login callback or a quality check updates them.
            currentNetworkQuality = NetworkQuality.NOT_CONNECTED;
            realNetworkQuality = NetworkQuality.UNKNOWN;
            callDurationCallbacks = new HashSet<Action<int>>();

            galvorioSDK.RegisterLoginCallback(HandleLoginCallback);

            callDuration = 0;
            // While running, this timer fires every second on a pool thread. Each tick adds one
            // second and pushes the new total to duration subscribers.
            callDurationTimer = new System.Timers.Timer();
            callDurationTimer.Interval = 1000;
            callDurationTimer.Elapsed += (s, e) =>
            {
                callDuration++;
                SendCallDurationUpdate();
            };

            // A one-shot 30-second timer (AutoReset is false). It starts at call setup and stops
            // on TALKING or in FinishCall. If it fires first, AbortCallIfConnecting ends a call
            // that is still connecting.
            inactiveCallTimer = new System.Timers.Timer();
            inactiveCallTimer.Interval = 30000;
            inactiveCallTimer.Elapsed += (s, e) =>
            {
                AbortCallIfConnecting();
            };
            inactiveCallTimer.AutoReset = false;

            qualityCheckerService.RegisterQualityHandler(HandleNetworkQuality);
            audioQoSService.SetCallback(HandleAudioQoSResult);
            sensorService.RegisterSensorListener(HandleSensorChanged);

            // Serializes the recording part of FinishCall. FinishCall can be entered from
            // HangupCall, the SDK status callback, the device-status handler and the connect
            // timer.
            callLock = new object();
        }

        /// <summary>
        /// Brings the shown quality up to date when the SDK login state changes, sending an update
        /// only in the branches that assign a value. On CONNECTED the shown value follows the
        /// measured one, except in the UDP_BLOCKED case below. On any other status the shown value
        /// drops to NOT_CONNECTED, but only once a real measurement exists.
        /// </summary>
        private void HandleLoginCallback(LoginCallbackResult result)
        {
            if (result.Status == LoginCallbackStatus.CONNECTED)
            {
                Logger.Writeline("Real network quality is " + realNetworkQuality + ", haswifi is" + settingsManager.HasWifi());

                // The SDK is logged in and Wi-Fi is on, but the measurement found no connection.
                // This is shown as UDP_BLOCKED, which CheckQualityBeforeCalling still accepts for
                // placing a call.
                if (realNetworkQuality == NetworkQuality.NO_CONNECTION && settingsManager.HasWifi())
                {
                    currentNetworkQuality = NetworkQuality.UDP_BLOCKED;
                    SendQualityUpdate();
                }
                else if (currentNetworkQuality != realNetworkQuality)
                {
                    currentNetworkQuality = realNetworkQuality;
                    SendQualityUpdate();
                }
            }
            else
            {
                // With no login, a measured quality is hidden behind NOT_CONNECTED. While the
                // measurement is UNKNOWN or NO_CONNECTION the shown value is kept, except a
                // leftover UDP_BLOCKED, which depends on a login.
                if (currentNetworkQuality != NetworkQuality.NOT_CONNECTED && realNetworkQuality != NetworkQuality.UNKNOWN && realNetworkQuality != NetworkQuality.NO_CONNECTION)
                {
                    currentNetworkQuality = NetworkQuality.NOT_CONNECTED;
                    SendQualityUpdate();
                }
                else if (currentNetworkQuality == NetworkQuality.UDP_BLOCKED)
                {
                    currentNetworkQuality = NetworkQuality.NOT_CONNECTED;
                    SendQualityUpdate();
                }
            }
        }

        /// <summary>
        /// Runs when the 30-second connect timer fires. Only an active call still CONNECTING or
        /// OUTGOING is ended. WaitForRating is set before FinishCall so that a later IDLE status
        /// does not send the reports again. After FinishCall has stopped QoS tracking, a fixed
        /// cause code is set and the reports are sent here. A failure dialog follows 2 seconds
        /// later on a pool thread.
        /// </summary>
        private void AbortCallIfConnecting()
        {
            if ((lastCallStatus == CallStatus.CONNECTING || lastCallStatus == CallStatus.OUTGOING) && CallActive)
            {
                WaitForRating = true;
                FinishCall();
                audioQoSService.SetCause("998");
                audioQoSService.SendAllCallReports();

                ThreadPool.QueueUserWorkItem(e =>
                {
                    Thread.Sleep(2000);
                    navigator.ShowSingleButtonDialog(translator.GetString("error_callfailed"), translator.GetString("error_wrong"), translator.GetString("btn_ok"), null);
                });
            }
        }

        /// <summary>
        /// Runs the pending action on the first enabled reading and then clears it. Further
        /// readings do nothing until CheckQualityBeforeCalling arms a new action.
        /// </summary>
        private void HandleSensorChanged(bool enabled)
        {
            if (enabled && proximityShouldStartAction != null)
            {
                proximityShouldStartAction();
                proximityShouldStartAction = null;
            }
        }

        /// <summary>
        /// Applies in-call quality measurements while a call is active and not on HOLD. The result
        /// replaces both quality fields directly, without the login-based mapping that
        /// HandleNetworkQuality uses. The handover callback gets true only when the result asks for
        /// handover and mobile calling is possible; otherwise it gets false.
        /// </summary>
        private void HandleAudioQoSResult(AudioQoSResult result)
        {
            if (CallActive && lastCallStatus != CallStatus.HOLD)
            {
                if (!ignoreFirstAudioQoSResult)
                {
                    realNetworkQuality = result.Quality;
                    currentNetworkQuality = realNetworkQuality;
                    SendQualityUpdate();

                    if (result.ShouldHandover && ViaMobileEnabled)
                    {
                        // The handover sound plays at most once per call. The flag is reset in
                        // SetupTalbetorCall.
                        if (!hasPlayedHandoverSound)
                        {
                            hasPlayedHandoverSound = true;
                            PlayHandoverSound();
                        }
                        handoverAction?.Invoke(true);
                    }
                    else
                    {
                        handoverAction?.Invoke(false);
                    }
                }
                else
                {
                    // This is the first result after a hold. It is skipped once, and normal
                    // handling resumes with the next one.
                    ignoreFirstAudioQoSResult = false;
                }
            }
        }

        /// <summary>
        /// Starts STUN checks only when no call is active and the app is in the foreground. Without
        /// Wi-Fi it publishes NO_CONNECTION and skips the checks. A previous NO_CONNECTION is first
        /// reset to UNKNOWN, so subscribers see a pending state until a result arrives.
        /// </summary>
        public void StartQualityCheck()
        {
            if (CallActive || !AppDirector.Foreground)
            {
                return;
            }

            if (!settingsManager.HasWifi())
            {
                realNetworkQuality = NetworkQuality.NO_CONNECTION;
                currentNetworkQuality = NetworkQuality.NO_CONNECTION;
                SendQualityUpdate();
                return;
            }

            if (realNetworkQuality == NetworkQuality.NO_CONNECTION)
            {
                realNetworkQuality = NetworkQuality.UNKNOWN;
                currentNetworkQuality = NetworkQuality.UNKNOWN;
                SendQualityUpdate();
            }

            qualityCheckerService.StartStunChecks();
        }

        public void StopQualityCheck()
        {
            qualityCheckerService.StopStunChecks();
        }

        /// <summary>
        /// Maps a STUN result to both quality fields and always sends an update. Example: SDK
        /// logged in, Wi-Fi on, result NO_CONNECTION gives real NO_CONNECTION and shown
        /// UDP_BLOCKED. SDK not logged in, result GOOD gives real GOOD but shown UNKNOWN.
        /// </summary>
        private void HandleNetworkQuality(NetworkQuality quality)
        {
            // Without Wi-Fi, whatever quality was reported is overridden to NO_CONNECTION.
            realNetworkQuality = settingsManager.HasWifi() ? quality : NetworkQuality.NO_CONNECTION;

            bool sdkConnected = loginService.SDKLoginStatus == LoginCallbackStatus.CONNECTED;

            if (sdkConnected && realNetworkQuality == NetworkQuality.NO_CONNECTION && settingsManager.HasWifi())
            {
                currentNetworkQuality = NetworkQuality.UDP_BLOCKED;
            }
            else if (sdkConnected || realNetworkQuality == NetworkQuality.NO_CONNECTION || realNetworkQuality == NetworkQuality.UNKNOWN)
            {
                currentNetworkQuality = realNetworkQuality;
            }
            else
            {
                currentNetworkQuality = NetworkQuality.UNKNOWN;
            }

            SendQualityUpdate();
        }

        public bool ShowHandoverButton
        {
            get { return IsAllowedToCallNative && ViaMobileEnabled; }
        }

        /// <summary>
        /// True only on a device that is not a tablet, has an operational SIM card and is not
        /// roaming. The Wi-Fi failure and weak-quality dialogs use it to choose between offering a
        /// mobile call and a single OK button.
        /// </summary>
        public bool ViaMobileEnabled
        {
            get { return !deviceManager.IsTablet() && deviceManager.HasOperationalSimCard() && !deviceManager.IsRoaming(); }
        }

        /// <summary>
        /// Entry point for dialling. Whitespace is removed first, so "12 34 56" becomes "123456";
        /// the number is then validated. The special-number manager picks the route. Wi-Fi calls
        /// need the microphone and go through the quality check, the two mobile statuses go to the
        /// subclass hooks, and CANCELLED shows a refusal.
        /// </summary>
        public void CallNumber(string phoneNumber, Action successCallback = null)
        {
            CurrentPhoneNumber = Regex.Replace(phoneNumber, "\\s+", "");

            // An invalid number stops here with an error dialog, before any routing.
            if (!PhoneNumberHelper.IsValidPhonenumber(CurrentPhoneNumber))
            {
                navigator.ShowSingleButtonDialog(translator.GetString("backend_error_title"), translator.GetString("backend_nospecialcharacters"), translator.GetString("btn_ok"), null);
                return;
            }

            switch (specialNumberManager.CheckNumber(CurrentPhoneNumber))
            {
                case CallAllowedStatus.VIA_TALBETOR:
                    if (IsMicrophoneEnabled)
                    {
                        CheckQualityBeforeCalling(successCallback);
                    }
                    else
                    {
                        ShowMicrophoneError();
                    }
                    break;
                case CallAllowedStatus.VIA_MOBILE_CONFIRM:
                    ConfirmCallingViaMobile(CurrentPhoneNumber);
                    break;
                case CallAllowedStatus.VIA_MOBILE:
                    CallViaMobile(CurrentPhoneNumber);
                    break;
                case CallAllowedStatus.CANCELLED:
                    navigator.ShowSingleButtonDialog(translator.GetString("backend_error_title"), translator.GetString("backend_callnotpossible"), translator.GetString("btn_ok"), null);
                    break;
            }
        }

        /// <summary>
        /// Decides from realNetworkQuality whether to place the Wi-Fi call, warn, or offer mobile.
        /// Wi-Fi is re-checked first, so a stale measurement cannot let a call through without
        /// Wi-Fi. Only GOOD, and a shown UDP_BLOCKED under NO_CONNECTION or UNKNOWN, call
        /// SetupTalbetorCall directly. MEDIOCRE asks the user, BAD never places the Wi-Fi call, and
        /// any other measured value does nothing.
        /// </summary>
        private void CheckQualityBeforeCalling(Action successCallback)
        {
            if (!settingsManager.HasWifi())
            {
                realNetworkQuality = NetworkQuality.NO_CONNECTION;
                currentNetworkQuality = NetworkQuality.NO_CONNECTION;
                SendQualityUpdate();
            }

            switch (realNetworkQuality)
            {
                case NetworkQuality.NO_CONNECTION:
                case NetworkQuality.UNKNOWN:
                    // UDP_BLOCKED is set only while the SDK reports a login, so the call is
                    // attempted even though the measurement failed.
                    if (currentNetworkQuality == NetworkQuality.UDP_BLOCKED)
                    {
                        SetupTalbetorCall(CurrentPhoneNumber, successCallback);
                    }
                    else if (connectionManager.IsBehindCaptivePortal)
                    {
                        navigator.ShowTwoButtonDialog(translator.GetString("error_behindhotspot"), translator.GetString("error_behindhotspotnotloggedin"), translator.GetString("btn_ok"), translator.GetString("btn_cancel"), () =>
                        {
                            navigator.OpenUrl(Constants.CaptivePortalUrl);
                        }, null);
                    }
                    else if (ViaMobileEnabled)
                    {
                        navigator.ShowTwoButtonDialog(translator.GetString("error_wifinotpossible"), translator.GetString("error_cannotcallwifi"), translator.GetString("btn_ok"), translator.GetString("btn_cancel"), () =>
                        {
                            CallViaMobile(CurrentPhoneNumber);
                        }, null);
                    }
                    else
                    {
                        navigator.ShowSingleButtonDialog(translator.GetString("error_wifinotpossible"), translator.GetString("error_cannotcallwifi2"), translator.GetString("btn_ok"), null);
                    }
                    break;

                case NetworkQuality.BAD:
                    if (ViaMobileEnabled)
                    {
                        navigator.ShowTwoButtonDialog(translator.GetString("label_networkqualitybad"), translator.GetString("error_cannotcallwifi"), translator.GetString("btn_ok"), translator.GetString("btn_cancel"), () =>
                        {
                            CallViaMobile(CurrentPhoneNumber);
                        }, null);
                    }
                    else
                    {
                        navigator.ShowSingleButtonDialog(translator.GetString("label_networkqualitybad"), translator.GetString("error_cannotcallwifi2"), translator.GetString("btn_ok"), null);
                    }
                    break;

                // A sensor report arms the pending action, which dismisses the dialog and places
                // the Wi-Fi call, the same as the Wi-Fi button. Every button disables the sensor
                // again.
                case NetworkQuality.MEDIOCRE:
                    proximityShouldStartAction = () =>
                    {
                        navigator.DismissDialog();
                        sensorService.DisableSensor();
                        SetupTalbetorCall(CurrentPhoneNumber, successCallback);
                    };
                    sensorService.EnableSensor();

                    if (ViaMobileEnabled)
                    {
                        navigator.ShowTwoButtonDialog(translator.GetString("label_networkqualitymedium"), translator.GetString("backend_weakwifi"), translator.GetString("backend_viamobile"), translator.GetString("backend_viatalbetor"), () =>
                        {
                            CallViaMobile(CurrentPhoneNumber);
                            sensorService.DisableSensor();
                        }, () =>
                        {
                            sensorService.DisableSensor();
                            SetupTalbetorCall(CurrentPhoneNumber, successCallback);
                        });
                    }
                    else
                    {
                        // Without mobile fallback, the first button only cancels.
                        navigator.ShowTwoButtonDialog(translator.GetString("label_networkqualitymedium"), translator.GetString("backend_weakwifi2"), translator.GetString("btn_cancel"), translator.GetString("backend_viatalbetor"), () =>
                        {
                            sensorService.DisableSensor();
                        }, () =>
                        {
                            sensorService.DisableSensor();
                            SetupTalbetorCall(CurrentPhoneNumber, successCallback);
                        });
                    }
                    break;

                case NetworkQuality.GOOD:
                    SetupTalbetorCall(CurrentPhoneNumber, successCallback);
                    break;
            }
        }

        /// <summary>
        /// Starts a Wi-Fi call. QoS tracking starts before the login check, so a failed attempt is
        /// still reported by CheckIfConnectedToSBC. Once logged in, the per-call flags and duration
        /// are reset, the call is marked active, the call screen opens and a device status check is
        /// requested. The SDK call is then placed with the stripped number and the 30-second
        /// connect timer starts. successCallback runs only when the call was started.
        /// </summary>
        private void SetupTalbetorCall(string phoneNumber, Action successCallback)
        {
            currentPhoneNumber = phoneNumber;
            string strippedNumber = PhoneNumberHelper.StripPhonenumber(currentPhoneNumber);
            audioQoSService.StartCall(strippedNumber);

            if (!CheckIfConnectedToSBC())
            {
                return;
            }

            callWasHandover = false;
            lastCallStatus = CallStatus.CONNECTING;
            audioQoSService.UpdateDMParameters();
            // This registration is what routes SDK status changes for the call into
            // CallStatusCallback.
            galvorioSDK.RegisterCallStatusCallback(CallStatusCallback);
            // Set before InitiateCall, because IDLE handling only finishes a call that is marked
            // active.
            CallActive = true;
            WaitForRating = false;
            callDate = DateTime.Now;
            callDuration = 0;
            InitiateCallOnCallScreen(phoneNumber);
            dmsService.CheckDeviceStatus(HandleCheckDeviceStatus);
            StartCallBackground();
            hasPlayedHandoverSound = false;
            IsHangup = false;
            galvorioSDK.InitiateCall(strippedNumber);
            inactiveCallTimer.Start();

            Console.WriteLine("Brand is " + talbetorService.Brand + " model is " + talbetorService.Model);

            // The sensor lock is skipped only for the listed models of one brand held in
            // Constants. Every other device activates it.
            if (!string.Equals(talbetorService.Brand, "Samsung", StringComparison.InvariantCultureIgnoreCase) || !Constants.SamsungIPv6WorkaroundModels.Contains(talbetorService.Model))
            {
                sensorService.ActivateLock();
            }

            callSetupOnUdpBlocked = currentNetworkQuality == NetworkQuality.UDP_BLOCKED;

            successCallback?.Invoke();
        }

        /// <summary>
        /// Handles device status responses from call setup or from a failed login check. A
        /// suspended account ends the call and shows an administrative notice. A credentials
        /// failure ends the call and releases the sensor. After the dialog it logs out, allows all
        /// networks and opens the login screen. Both paths wait 2 seconds on the calling thread
        /// first, and any other response changes nothing.
        /// </summary>
        private void HandleCheckDeviceStatus(DeviceStatusResponse response)
        {
            if (response.Status == ResponseStatus.OK)
            {
                if (response.AccountStatus == AccountStatus.SUSPENDED)
                {
                    // When no call is active, FinishCall only stops timers, the sensor lock and
                    // QoS tracking, and records nothing.
                    FinishCall();
                    Thread.Sleep(2000);
                    navigator.ShowSingleButtonDialog(translator.GetString("backend_sorry_title"), translator.GetString("error_administrative"), translator.GetString("btn_ok"), null);
                }
            }
            else if (response.Status == ResponseStatus.FAIL && response.ErrorCode == "ERROR_CREDENTIALS")
            {
                FinishCall();
                Thread.Sleep(2000);
                sensorService.DeactivateLock();
                sensorService.DisableSensor();
                navigator.ShowSingleButtonDialog(translator.GetString("backend_sorry_title"), translator.GetString("error_deactivated"), translator.GetString("btn_ok"), () =>
                {
                    loginService.Logout(true);
                    connectionManager.SetAllNetworksAllowed();
                    navigator.ShowSSOLoginScreen();
                });
            }
        }

        /// <summary>
        /// Returns true only when the SDK login status is CONNECTED. Otherwise it shows a
        /// not-connected dialog 200 ms later on a pool thread and requests a device status check.
        /// It also stops QoS tracking with a duration of zero and sends the reports with a fixed
        /// cause code. The call is then never marked active.
        /// </summary>
        private bool CheckIfConnectedToSBC()
        {
            if (loginService.SDKLoginStatus == LoginCallbackStatus.CONNECTED)
            {
                return true;
            }

            ThreadPool.QueueUserWorkItem(e =>
            {
                Thread.Sleep(200);
                navigator.ShowSingleButtonDialog(translator.GetString("error_callfailed"), translator.GetString("error_notconnected"), translator.GetString("btn_ok"), null);
            });

            dmsService.CheckDeviceStatus(HandleCheckDeviceStatus);
            audioQoSService.StopCall(0);
            audioQoSService.SetCause("999");
            audioQoSService.SendAllCallReports();
            return false;
        }

        /// <summary>
        /// Asks for confirmation; the handover happens only if the user answers yes.
        /// </summary>
        public void HandoverToMobile()
        {
            navigator.ShowTwoButtonDialog(translator.GetString("backend_handovertitle"), translator.GetString("backend_handovermessage"), translator.GetString("backend_yes"), translator.GetString("backend_no"), () =>
            {
                PerformHandoverToMobile();
            }, null);
        }

        /// <summary>
        /// Needs a handover number from the SDK. With one, the call is flagged as handed over, QoS
        /// is told, and the number is dialled through the mobile hook. The Wi-Fi call is not
        /// finished here. A null number shows a failure dialog instead.
        /// </summary>
        private void PerformHandoverToMobile()
        {
            string handoverNumber = galvorioSDK.GetHandoverNumber();
            if (handoverNumber != null)
            {
                callWasHandover = true;
                audioQoSService.HandoverInitiated();
                CallViaMobile(handoverNumber);
                return;
            }

            navigator.ShowSingleButtonDialog(translator.GetString("backend_handovertitle"), translator.GetString("backend_handoverfailed"), translator.GetString("btn_ok"), null);
        }

        /// <summary>
        /// Only numbers routed straight to mobile are shown red. Confirm-first, Wi-Fi and cancelled
        /// numbers stay NORMAL.
        /// </summary>
        public NumberColor CheckNumberColor(string number)
        {
            CallAllowedStatus status = specialNumberManager.CheckNumber(number);
            return status == CallAllowedStatus.VIA_MOBILE ? NumberColor.RED : NumberColor.NORMAL;
        }

        /// <summary>
        /// Marks the end as user-initiated before FinishCall, so the hangup callback and the
        /// too-long notice are skipped.
        /// </summary>
        public void HangupCall()
        {
            IsHangup = true;
            FinishCall();
        }

        /// <summary>
        /// Ends the current call from any path: user hangup, SDK IDLE, no Wi-Fi while connecting,
        /// connect timeout or account checks. The sensor lock, background mode, connect timer and
        /// QoS tracking stop on every invocation, even with no active call. Recording happens once
        /// per call because CallActive is cleared inside the lock. A call that reached TALKING is
        /// recorded as OUTGOING with its duration; otherwise it is recorded as CANCELLED.
        /// </summary>
        public void FinishCall()
        {
            if (!IsHangup && hangupAction != null)
            {
                hangupAction();
            }

            sensorService.DeactivateLock();
            StopCallBackground();
            inactiveCallTimer.Stop();

            lock (callLock)
            {
                // If the app is in the background when the call ends, the app director's
                // EnteredBackground runs now.
                if (!AppDirector.Foreground && IoC.Current.CanResolve<IAppDirector>())
                {
                    IAppDirector appDirector = IoC.Current.Resolve<IAppDirector>();
                    appDirector?.EnteredBackground();
                }

                audioQoSService.StopCall(callDuration);

                if (CallActive)
                {
                    CallActive = false;
                    galvorioSDK.TerminateCall();

                    CallType callType = CallType.CANCELLED;
                    if (callTalking)
                    {
                        callTalking = false;
                        callDurationTimer.Stop();

                        // With rating on, the screen is skipped for a handed-over call
                        // (HandleIncomingCallEnded shows it later). WaitForRating is still set, so
                        // IDLE does not send reports before the rating. With rating off, NO_RATING
                        // is recorded at once.
                        if (settingsManager.EvaluateCallQuality)
                        {
                            if (!callWasHandover)
                            {
                                ShowCallRatingScreen();
                            }
                            WaitForRating = true;
                        }
                        else
                        {
                            audioQoSService.RateCall(CallRating.NO_RATING);
                        }

                        callType = CallType.OUTGOING;
                        CheckIfCallWasTooLong();
                    }

                    AddCallToRecentCalls(currentPhoneNumber, callDate, callDuration, callType);
                    // Quality checks were stopped on TALKING, so they restart here. CallActive is
                    // already false, and StartQualityCheck still returns early in the background.
                    StartQualityCheck();
                }
            }
        }

        /// <summary>
        /// Runs only for calls that reached TALKING. Example: a 3600-second call not ended by the
        /// user meets the threshold, and the notice appears 1.8 seconds later. A user hangup at the
        /// same length shows nothing.
        /// </summary>
        private void CheckIfCallWasTooLong()
        {
            if (callDuration >= CallTooLongTreshold && !IsHangup)
            {
                ThreadPool.QueueUserWorkItem(e =>
                {
                    Thread.Sleep(1800);
                    navigator.ShowSingleButtonDialog(translator.GetString("backend_sorry_title"), translator.GetString("error_calltoolong"), translator.GetString("btn_ok"), null);
                });
            }
        }

        /// <summary>
        /// The rating is sent from a pool thread, so the caller returns without waiting on the QoS
        /// service.
        /// </summary>
        public void RateCall(CallRating rating)
        {
            ThreadPool.QueueUserWorkItem(e =>
            {
                audioQoSService.RateCall(rating);
            });
        }

        /// <summary>
        /// The new handler is called at once, on the caller's thread, with the current shown
        /// quality, so it needs no separate first query. Later updates arrive on pool threads.
        /// </summary>
        public void RegisterQualityUpdateHandler(Action<NetworkQuality> callback)
        {
            qualityCallbacks.Add(callback);
            callback(currentNetworkQuality);
        }

        public void UnregisterQualityUpdateHandler(Action<NetworkQuality> callback)
        {
            qualityCallbacks.Remove(callback);
        }

        /// <summary>
        /// In the background no update is sent and nothing is queued, so subscribers learn the
        /// state only from a later foreground update or a new registration. Each handler runs in
        /// its own pool work item and reads currentNetworkQuality when it runs, not when it was
        /// queued.
        /// </summary>
        protected void SendQualityUpdate()
        {
            if (!AppDirector.Foreground)
            {
                return;
            }

            // A copy of the set is iterated, so handlers can unregister while updates are being
            // queued.
            foreach (Action<NetworkQuality> callback in qualityCallbacks.ToList())
            {
                ThreadPool.QueueUserWorkItem(e =>
                {
                    callback(currentNetworkQuality);
                });
            }
        }

        /// <summary>
        /// The lock matters because the timer thread copies this set on every tick. The new handler
        /// immediately receives the current duration.
        /// </summary>
        public void RegisterCallDurationUpdateHandler(Action<int> callback)
        {
            lock (callDurationCallbacks) callDurationCallbacks.Add(callback);
            callback(callDuration);
        }

        public void UnregisterCallDurationUpdateHandler(Action<int> callback)
        {
            lock (callDurationCallbacks) callDurationCallbacks.Remove(callback);
        }

        public void HoldCall()
        {
            galvorioSDK.HoldCall();
        }

        public void UnHoldCall()
        {
            galvorioSDK.UnHoldCall();
        }

        public void MuteCall()
        {
            galvorioSDK.MuteCall();
        }

        public void UnMuteCall()
        {
            galvorioSDK.UnMuteCall();
        }

        /// <summary>
        /// Runs on the timer thread over a copy of the set taken under its lock, so handlers may
        /// register or unregister during a tick.
        /// </summary>
        private void SendCallDurationUpdate()
        {
            List<Action<int>> callbacks;
            lock (callDurationCallbacks) callbacks = callDurationCallbacks.ToList();
            foreach (Action<int> callback in callbacks)
            {
                callback(callDuration);
            }
        }

        /// <summary>
        /// The subscriber first gets the last known status from this class. It is then registered
        /// with the SDK, so later statuses come straight from the SDK.
        /// </summary>
        public void RegisterCallStatusCallback(Action<CallStatusResponse> callback)
        {
            callback(new CallStatusResponse { CurrentStatus = lastCallStatus });
            galvorioSDK.RegisterCallStatusCallback(callback);
        }

        public void UnregisterCallStatusCallback(Action<CallStatusResponse> callback)
        {
            galvorioSDK.UnregisterCallStatusCallback(callback);
        }

        public bool IsAbleToHold
        {
            get { return galvorioSDK.IsAbleToHold; }
        }

        /// <summary>
        /// Reacts to SDK status for the current call. The first TALKING stops the connect timer,
        /// starts counting seconds and pauses STUN checks. IDLE records any cause, finishes an
        /// active call and, 2 seconds later, shows a dialog for error causes. HOLD makes the next
        /// audio QoS result be ignored. CONNECTING without Wi-Fi ends the call and then offers
        /// mobile or explains that Wi-Fi is needed.
        /// </summary>
        protected virtual void CallStatusCallback(CallStatusResponse response)
        {
            lastCallStatus = response.CurrentStatus;
            Logger.Writeline("CALLSTATUS: " + response.CurrentStatus);

            // callTalking makes only the first TALKING of a call act; later ones only update
            // lastCallStatus.
            if (response.CurrentStatus == CallStatus.TALKING && !callTalking)
            {
                callWasHandover = false;
                callTalking = true;
                inactiveCallTimer.Stop();
                callDurationTimer.Start();
                StopQualityCheck();
                return;
            }

            if (response.CurrentStatus == CallStatus.IDLE)
            {
                // A zero cause is not recorded with QoS.
                if (response.SipCause != 0)
                {
                    audioQoSService.SetCause(response.SipCause.ToString());
                }

                if (CallActive)
                {
                    FinishCall();
                }

                Logger.Writeline("Received sip cause: " + response.SipCause + ", sip status code: " + response.SipStatus);

                // A SIP status of 503 overrides the cause to 503 before mapping. Example: cause 0
                // with status 503 shows the cannot-call-at-the-moment message and also triggers
                // the logout in ProcessSipCause.
                ThreadPool.QueueUserWorkItem(e =>
                {
                    Thread.Sleep(2000);
                    if (response.SipStatus == 503)
                    {
                        response.SipCause = 503;
                    }
                    ProcessSipCause(response.SipCause);
                });

                // Skipped while a rating is pending or after the connect timeout has already sent
                // the reports.
                if (!WaitForRating)
                {
                    audioQoSService.SendAllCallReports();
                }
            }
            else if (response.CurrentStatus == CallStatus.HOLD)
            {
                ignoreFirstAudioQoSResult = true;
            }
            else if (response.CurrentStatus == CallStatus.CONNECTING && !settingsManager.HasWifi())
            {
                FinishCall();

                ThreadPool.QueueUserWorkItem(e =>
                {
                    Thread.Sleep(2000);
                    if (ViaMobileEnabled)
                    {
                        navigator.ShowTwoButtonDialog(translator.GetString("error_wifinotpossible"), translator.GetString("error_cannotcallwifi"), translator.GetString("btn_ok"), translator.GetString("btn_cancel"), () =>
                        {
                            CallViaMobile(CurrentPhoneNumber);
                        }, null);
                    }
                    else
                    {
                        navigator.ShowSingleButtonDialog(translator.GetString("error_wifinotpossible"), translator.GetString("error_cannotcallwifi2"), translator.GetString("btn_ok"), null);
                    }
                });
            }
        }

        /// <summary>
        /// Maps an error cause to a translated message and passes the code into the string. Causes
        /// of 399 or below show nothing. Unlisted codes above that, for example 410, fall back to
        /// the call-later message.
        /// </summary>
        private void ProcessSipCause(int cause)
        {
            if (cause <= 399)
            {
                return;
            }

            string messageKey;
            switch (cause)
            {
                case 404:
                case 484:
                    messageKey = "sip_number_not_found";
                    break;
                case 454:
                    messageKey = "sip_subscription_disallow";
                    break;
                case 478:
                    messageKey = "sip_firewall";
                    break;
                case 403:
                    messageKey = "sip_number_not_permitted";
                    break;
                case 503:
                case 487:
                case 500:
                case 504:
                case 580:
                case 600:
                case 603:
                case 604:
                case 606:
                    messageKey = "sip_cannot_call_moment";
                    break;
                case 450:
                case 479:
                case 516:
                    messageKey = "sip_service_unavailable";
                    break;
                case 480:
                case 486:
                    messageKey = "sip_cant_call_number";
                    break;
                case 481:
                    messageKey = "sip_callee_disconnected";
                    break;
                case 514:
                    messageKey = "sip_callee_network_problem";
                    break;
                case 517:
                    messageKey = "sip_received_application";
                    break;
                case 518:
                    messageKey = "sip_administrative_reasons";
                    break;
                default:
                    messageKey = "sip_cannot_call_later";
                    break;
            }

            // Only cause 503 logs out, with false as the argument, before the dialog is shown.
            if (cause == 503)
            {
                loginService.Logout(false);
            }

            navigator.ShowSingleButtonDialog(translator.GetString("error_callfailed"), translator.GetString(messageKey, cause.ToString()), translator.GetString("btn_ok"), null);
        }

        /// <summary>
        /// Receives the new Wi-Fi state. enabled chooses between the force-Wi-Fi check and allowing
        /// all networks, but quality follows settingsManager.HasWifi() rather than the argument.
        /// Losing Wi-Fi publishes NO_CONNECTION and stops STUN checks. Gaining it, in the
        /// foreground and without pending provisioning, resets NO_CONNECTION to UNKNOWN and starts
        /// the STUN, captive portal and country checks.
        /// </summary>
        public void WifiChanged(bool enabled)
        {
            if (enabled)
            {
                IoC.Current.Resolve<IAppDirector>().CheckForceWifi();
            }
            else
            {
                connectionManager.SetAllNetworksAllowed();
            }

            if (!settingsManager.HasWifi())
            {
                Logger.Writeline("Lost wifi");
                currentNetworkQuality = NetworkQuality.NO_CONNECTION;
                realNetworkQuality = NetworkQuality.NO_CONNECTION;
                qualityCheckerService.StopStunChecks();
                SendQualityUpdate();
            }
            else
            {
                Logger.Writeline("Gained wifi");
                if (AppDirector.Foreground && !talbetorService.NeedsProvisioning)
                {
                    if (realNetworkQuality == NetworkQuality.NO_CONNECTION)
                    {
                        realNetworkQuality = NetworkQuality.UNKNOWN;
                        currentNetworkQuality = NetworkQuality.UNKNOWN;
                        SendQualityUpdate();
                    }
                    qualityCheckerService.StartStunChecks();
                    connectionManager.StartCaptivePortalCheck();
                    connectionManager.StartCountryCheck();
                }
            }

            wifiEnabled = enabled;
        }

        /// <summary>
        /// A detected incoming call puts the current call on hold through the SDK.
        /// </summary>
        public void HandleIncomingCallDetected()
        {
            HoldCall();
            Logger.Writeline("Incoming call detected");
        }

        public void HandleIncomingCallPickedUp()
        {
            Logger.Writeline("Incoming call picked up");
        }

        /// <summary>
        /// Acts only after a handover. If the Wi-Fi call is still active, the dialog is dismissed
        /// and the call resumed. If the call has ended and rating is on, the rating screen that
        /// FinishCall skipped is shown now. The flag is cleared either way.
        /// </summary>
        public void HandleIncomingCallEnded()
        {
            if (callWasHandover)
            {
                if (CallActive)
                {
                    navigator.DismissDialog();
                    UnHoldCall();
                }
                else if (settingsManager.EvaluateCallQuality)
                {
                    ShowCallRatingScreen();
                }
                callWasHandover = false;
            }
            Logger.Writeline("Incoming call ended");
        }

        /// <summary>
        /// Only one handover callback is kept, and registering replaces the previous one.
        /// </summary>
        public void RegisterHandoverCallback(Action<bool> callback)
        {
            handoverAction = callback;
        }

        public void UnregisterHandoverCallback(Action<bool> callback)
        {
            handoverAction = null;
        }

        /// <summary>
        /// Only one hangup callback is kept. FinishCall invokes it unless the user hung up.
        /// </summary>
        public void RegisterHangupCallback(Action callback)
        {
            hangupAction = callback;
        }

        public void UnregisterHangupCallback(Action callback)
        {
            hangupAction = null;
        }
    }
}
