/*
 * Adapts the Android calling SDK to IGalvorioSDK. The constructor resolves the Context and app
 * service from the IoC container and registers four local broadcast receivers, for call status,
 * call quality, login status and log upload results; the register and unregister methods add and
 * remove callbacks on those receivers. InitSDK then initialises the SDK modules and writes fixed
 * configuration. InitiateCall stores the returned call session here and in the status and quality
 * receivers, so later hold, mute, DTMF and terminate calls act on that session and the status
 * receiver only reports events for it.
 */
using System;
using System.IO;
using Android.Content;
using Android.Support.V4.Content;
using Com.Galvorio.Rcs.Call;
using Com.Galvorio.Rcs.Caassys;
using Com.Galvorio.Rcs.Hme;
using Com.Galvorio.Rcs.Log;
using Com.Galvorio.Rcs.Login;
using Com.Galvorio.Rcs.Stg;
using Com.Galvorio.Rcs.System;
using Com.Galvorio.Rcs.Tls;
using Com.Galvorio.Rcs.Upgrade;
using Lib.Common;

namespace Lib.Droid
{
	public class AndroidGalvorioSDK : IGalvorioSDK
	{
		/// <summary>
		/// Replaced by RefreshContext, so it follows whichever Context the IoC container holds at
		/// that moment.
		/// </summary>
		Context context;
        LoginCallbackReceiver loginCallbackReceiver;
        CallStatusReceiver callStatusReceiver;
        CallQualityReceiver callQualityReceiver;
        /// <summary>
        /// Session from the most recent InitiateCall; null before the first call and not cleared
        /// here after the call ends.
        /// </summary>
        CallSession callSession;
        GalvorioSDK.LogStatusReceiver logStatusReceiver;
        ITalbetorService talbetorService;

        /// <summary>
        /// Receivers are registered once through LocalBroadcastManager, so only broadcasts sent
        /// inside this app's process reach them; this class never unregisters them.
        /// </summary>
        public AndroidGalvorioSDK()
		{
            talbetorService = IoC.Current.Resolve<ITalbetorService>();
            // Must run before the registrations below, which pass this context to
            // LocalBroadcastManager.
            RefreshContext();

            callStatusReceiver = new CallStatusReceiver();
            // The action string must match what the SDK broadcasts; with a mismatch no status
            // updates would arrive.
            LocalBroadcastManager.GetInstance(context).RegisterReceiver(callStatusReceiver, new IntentFilter("com.galvorio.rcs.call.STATUS_CHANGED"));

            callQualityReceiver = new CallQualityReceiver();
            LocalBroadcastManager.GetInstance(context).RegisterReceiver(callQualityReceiver, new IntentFilter("com.galvorio.rcs.call.QOS_REPORT"));

            loginCallbackReceiver = new LoginCallbackReceiver();
            LocalBroadcastManager.GetInstance(context).RegisterReceiver(loginCallbackReceiver, new IntentFilter("com.galvorio.rcs.login.STATUS_CHANGED"));

            logStatusReceiver = new GalvorioSDK.LogStatusReceiver();
            LocalBroadcastManager.GetInstance(context).RegisterReceiver(logStatusReceiver, new IntentFilter("com.galvorio.rcs.log.UPLOAD_RESULT"));
        }

        private void RefreshContext()
		{
			context = IoC.Current.Resolve<Context>();
		}

		/// <summary>
		/// Initialises the upgrade, audio, call and log modules against the current Context, then
		/// applies login, socket and system settings; the numeric keys are SDK configuration
		/// identifiers passed through unchanged.
		/// </summary>
		public void InitSDK()
		{
			// Re-resolves the Context in case it changed since construction.
			RefreshContext();
			UpgradeApi.Init(context);
            HmeAudio.Setup(context);

            CallApi.Init(context);
            CallApi.SetConfig(5, 65535, "2");

            LogApi.Init(context);

			LoginApi.SetConfig(72, int.MaxValue, "1");
			LoginApi.SetConfig(94, int.MaxValue, "0");
			LoginApi.SetConfig(93, int.MaxValue, "0");
            LoginApi.SetConfig(76, int.MaxValue, "2");
			CaasSockCfg.SetUint(20, 0);

			// Prefixes the app version with V, e.g. an AppVersion of x.y is sent as Vx.y.
			SysApi.SetDMVersion("V" + talbetorService.AppVersion);
			SysApi.LoadTls(new DefaultTlsHelper());
			SysApi.LoadStg(new NatStgHelper());
			// GetPemLocation needs context, which RefreshContext set at the top of this method.
			CaasSockCfg.SetString(5, this.GetPemLocation());
			CaasSockCfg.SetUint(18, 1);
			CaasSockCfg.SetUint(17, 2);
			LoginApi.SetConfig(1, int.MaxValue, "dms.ims.telco.example");
			LoginApi.SetConfig(2, int.MaxValue, "443");
		}

		/// <summary>
		/// Looks for rootcert.pem under /data/data/&lt;package&gt;/conf first, then under the app
		/// folder derived from the Personal folder path; returns the first that exists.
		/// </summary>
		private string GetPemLocation()
		{
			string defaultPem = "/data/data/" + context.PackageName + "/conf/rootcert.pem";
			try
			{
				if (File.Exists(defaultPem))
				{
					return defaultPem;
				}
				string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				// Cuts the Personal path just after the package name; e.g.
				// /data/user/0/com.app/files becomes /data/user/0/com.app, and /conf/rootcert.pem
				// is appended.
				int idx = folderPath.IndexOf(context.PackageName);
				string pem = folderPath.Substring(0, idx + context.PackageName.Length) + "/conf/rootcert.pem";
				if (File.Exists(pem))
				{
					return pem;
				}
			}
			catch
			{
				
			}
			// Reached when neither file exists or any step above throws, since the empty catch
			// absorbs the exception; the caller then gets the /data/data path even if that file is
			// absent.
			return defaultPem;
		}

		/// <summary>
		/// Builds the user agent from OS version, model and device ID, e.g. "Talbetor / OMA1.0 HW -
		/// Andr / 13 Model / X1 DeviceID / abc", so those values must be set in the app service
		/// before this runs.
		/// </summary>
		public void InitUserAgent()
		{
			LoginApi.SetConfig(16, int.MaxValue, "Talbetor / OMA1.0 HW - Andr / " + talbetorService.OsVersion + " Model / " + talbetorService.Model + " DeviceID / " + talbetorService.DeviceId);
		}
		
		/// <summary>
		/// Inverts the flag: enabled sends "0" and disabled sends "1".
		/// </summary>
		public void DisplayMyPhonenumber(bool enabled)
		{
			string value = enabled ? "0" : "1";
			Logger.Writeline("Setting switch to " + value);
			CallApi.SetConfig(64, 65535, value);
		}

        /// <summary>
        /// Builds credentials and a config with auto-login and remember-password on, starts the SDK
        /// login, then copies the last log; the login outcome arrives later through the login
        /// receiver's callbacks, not as a return value.
        /// </summary>
        public void Login(string countryCode, string username, string password)
        {
            UserInfo userInfo = new UserInfo
            {
                CountryCode = countryCode,
                Username = username,
                Password = password
            };
            LoginCfg config = new LoginCfg
            {
                IsAutoLogin = true,
                IsRememberPassword = true
            };
            LoginApi.Login(userInfo, config);
            LogApi.CopyLastLog();
        }

		#region Log status callbacks

		/// <summary>
		/// The null guard skips registration if the receiver was never created.
		/// </summary>
		public void RegisterLogStatusCallback(Action<LogStatus> callback)
		{
			if (logStatusReceiver != null)
			{
                logStatusReceiver.AddCallback(callback);
            }
		}

		/// <summary>
		/// Not part of IGalvorioSDK; reachable only through this concrete type.
		/// </summary>
		public void UnregisterLogStatusCallback(Action<LogStatus> callback)
		{
			if (logStatusReceiver != null)
			{
				logStatusReceiver.RemoveCallback(callback);
            }
		}

		#endregion

		#region Login callbacks

		public void RegisterLoginCallback(Action<LoginCallbackResult> callback)
        {
            if (loginCallbackReceiver != null)
			{
                loginCallbackReceiver.AddCallback(callback);
			}
        }

        /// <summary>
        /// Not part of IGalvorioSDK; reachable only through this concrete type.
        /// </summary>
        public void UnregisterLoginCallback(Action<LoginCallbackResult> callback)
        {
            if (loginCallbackReceiver != null)
			{
				loginCallbackReceiver.RemoveCallback(callback);
			}
		}

		#endregion


		/// <summary>
		/// Hands the new session to the status and quality receivers before returning, so
		/// broadcasts for this call are matched; returns true only when the session's error code is
		/// 0.
		/// </summary>
		public bool InitiateCall(string phoneNumber)
		{
            CallApi.SetCSCallHoldVoip(false);
			// Same false-then-true sequence as EnterForeground, run just before dialling.
			SysApi.SetAppOnForeGround(false);
			SysApi.SetAppOnForeGround(true);
            callStatusReceiver.CallSession = CallApi.InitiateAudioCall(phoneNumber);
			callSession = callStatusReceiver.CallSession;
            callQualityReceiver.CallSession = callSession;
            return callSession.ErrCode == 0;
		}

        /// <summary>
        /// Tracks the last mute request made through this class; it changes only while a session
        /// exists and is not reset when a new call starts.
        /// </summary>
        public bool IsMuted { get; private set; }
		public void MuteCall()
        {
            if(callSession != null)
			{
                IsMuted = true;
                callSession.Mute();
            }
		}
		public void UnMuteCall()
        {
            if (callSession != null)
			{
                IsMuted = false;
				callSession.UnMute();
			}
		}

        public void HoldCall()
        {
			if (callSession != null)
			{
				callSession.Hold();
			}
        }

        public void UnHoldCall()
        {
			if (callSession != null)
			{
				callSession.UnHold();
			}
        }

        /// <summary>
        /// False until a call has been placed.
        /// </summary>
        public bool IsAbleToHold
        {
			get
			{
				return callSession != null && callSession.IsAbleToHold;
			}
		}

		/// <summary>
		/// Not part of IGalvorioSDK; reachable only through this concrete type.
		/// </summary>
		public bool IsAbleToUnHold
		{
			get
			{
				return callSession != null && callSession.IsAbleToUnhold;
			}
		}

        public void SendDtmf(string key)
        {
            if (callSession != null)
            {
                callSession.SendDtmf(key);
            }
        }

        /// <summary>
        /// Ends the stored session's call; the session reference itself stays set.
        /// </summary>
        public void TerminateCall()
        {
            if (callSession != null)
            {
                callSession.Terminate();
            }

        }

        public void RegisterCallStatusCallback(Action<CallStatusResponse> callback)
        {
            if (callStatusReceiver != null)
            {
                callStatusReceiver.AddCallback(callback);
            }
        }

        public void UnregisterCallStatusCallback(Action<CallStatusResponse> callback)
        {
            if (callStatusReceiver != null)
			{
				callStatusReceiver.RemoveCallback(callback);
			}
		}

        public void Logout()
        {
            LoginApi.Logout();
        }

        /// <summary>
        /// Asks the SDK to upload logs, passing 512000 unchanged; the result arrives through
        /// callbacks registered with RegisterLogStatusCallback.
        /// </summary>
        public void UploadLogs()
        {
            LogApi.UploadLog(512000);
        }

        /// <summary>
        /// Delivers a status directly to the registered status callbacks, bypassing the broadcast
        /// path and its session check.
        /// </summary>
        public void PostCallStatusToCallbacks(CallStatusResponse status)
        {
            callStatusReceiver.PostCallbacks(status);
        }

        public string GetTermsAndConditionsVersion()
        {
            return SysApi.GetDMConfig("./GalvorioExt/OpenApi/CustomerService/TcVersion");
        }

        /// <summary>
        /// Logs every lookup together with its result, so parameter values end up in the app log.
        /// </summary>
        public string GetDMParameter(string parameter)
        {
            string result = SysApi.GetDMConfig(parameter);
            Logger.Writeline("DM parameter " + parameter + " is " + result);
            return result;
        }

        /// <summary>
        /// Sends false then true, so the SDK sees a background-to-foreground change even if it
        /// already treated the app as in front.
        /// </summary>
        public void EnterForeground()
        {
            SysApi.SetAppOnForeGround(false);
            SysApi.SetAppOnForeGround(true);
        }

        public void EnterBackground()
		{
            SysApi.SetAppOnForeGround(false);
        }

        /// <summary>
        /// Reads the session's FeatureCapsUri and removes every "tel:" occurrence, e.g. tel:12345
        /// gives 12345; returns null when there is no session or no URI.
        /// </summary>
        public string GetHandoverNumber()
		{
            if (callSession != null)
            {
                string handoverUri = callSession.FeatureCapsUri;
                if (handoverUri != null)
                {
                    Logger.Writeline("Received handoverUri: " + handoverUri);
                    return handoverUri.Replace("tel:", "");
                }
            }
            return null;
		}

		public void RegisterCallQualityHandler(Action<CallQualityResponse> callback)
		{
			if (callQualityReceiver != null)
			{
                callQualityReceiver.AddCallback(callback);
            }
		}

		/// <summary>
		/// Not part of IGalvorioSDK; reachable only through this concrete type.
		/// </summary>
		public void UnregisterCallQualityHandler(Action<CallQualityResponse> callback)
		{
			if (callQualityReceiver != null)
				callQualityReceiver.RemoveCallback(callback);
		}

        public void SwitchToSpeaker()
		{
			CallApi.SwitchSpeakerTo(1);
		}

        public void SwitchToEarphone()
		{
			CallApi.SwitchSpeakerTo(3);
		}

		/// <summary>
		/// Reads the SDK flag on each access; CheckUpgrade starts the check it reflects.
		/// </summary>
		public bool IsCheckingUpgrade => UpgradeApi.CheckingStatus;

		public void CheckUpgrade()
		{
			UpgradeApi.CheckNewVersion();
		}
    }
}
