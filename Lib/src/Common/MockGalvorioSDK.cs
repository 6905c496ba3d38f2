/*
 * Implements IGalvorioSDK by answering each operation at once with a fixed result or one read from
 * MockBehavior, and reports results through callbacks registered beforehand. Login, Logout and
 * UploadLogs queue their work on the thread pool, so handlers run on another thread after the call
 * has returned, and they loop over a copy of the set taken under its lock. The call operations
 * invoke the call-status handlers on the caller's own thread. InitiateCall starts a repeating
 * timer that feeds the call-quality handlers with rising packet loss until TerminateCall stops it.
 * Hold and mute only flip the flags that the capability properties read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Lib.Common
{
    /// <summary>
    /// Mock wrapper for the Talbetor SDK.
    /// </summary>
    public class MockGalvorioSDK : IGalvorioSDK
    {
        /// <summary>
        /// Set by HoldCall and cleared by UnHoldCall; IsAbleToHold returns its inverse and
        /// IsAbleToUnHold returns it as is.
        /// </summary>
        private bool isHold = false;
        private bool isMute = false;
        /// <summary>
        /// Protected so subclasses can set it; in this class only IsCheckingUpgrade reads it, and
        /// CheckUpgrade does nothing.
        /// </summary>
        protected bool checkingUpgrade;
        /// <summary>
        /// A HashSet ignores a second registration of an equal delegate, so registering a handler
        /// twice still gives one call per result, and removing a handler that was never added does
        /// nothing.
        /// </summary>
        private HashSet<Action<LoginCallbackResult>> loginCallbacks;
        private HashSet<Action<CallStatusResponse>> callStatusCallbacks;
        private HashSet<Action<LogStatus>> logStatusCallbacks;
        private HashSet<Action<CallQualityResponse>> callQualityCallbacks;

        private Timer callQualityTimer;
        /// <summary>
        /// Reset to 0 by InitiateCall and raised by 2 for each handler on each tick. With one
        /// quality handler the reports read 2, 4, 6 and so on, every 5 seconds; with two handlers
        /// each tick adds 4 and the two see different values.
        /// </summary>
        private int Packetloss;

        public MockGalvorioSDK()
        {
            loginCallbacks = new HashSet<Action<LoginCallbackResult>>();
            callStatusCallbacks = new HashSet<Action<CallStatusResponse>>();
            logStatusCallbacks = new HashSet<Action<LogStatus>>();
            callQualityCallbacks = new HashSet<Action<CallQualityResponse>>();

            callQualityTimer = new Timer();
            callQualityTimer.Interval = 5000;
            // Repeats every 5000 ms until TerminateCall stops it, rather than firing once.
            callQualityTimer.AutoReset = true;
            callQualityTimer.Elapsed += CallQualityTimerElapsed;
        }
        /// <summary>
        /// Raised by System.Timers.Timer on a thread-pool thread, not on the thread that started
        /// the call.
        /// </summary>
        private void CallQualityTimerElapsed(Object sender, EventArgs e)
        {
            // ToList copies the set first, so a handler that unregisters itself during the loop
            // does not break the enumeration.
            foreach (Action<CallQualityResponse> callback in callQualityCallbacks.ToList())
            {
                Packetloss += 2;
                callback.Invoke(new CallQualityResponse() { Jitter = 0, Delay = 0, Packetloss = Packetloss });
            }
        }
        /// <summary>
        /// A copy taken under the set's lock, so a callback may unregister itself during the loop
        /// and other threads may register or unregister meanwhile.
        /// </summary>
        private static List<T> Snapshot<T>(HashSet<T> callbacks)
        {
            lock (callbacks) return callbacks.ToList();
        }

        public void InitSDK()
        {
            
        }

        public void DisplayMyPhonenumber(bool enabled) { }
        
        /// <summary>
        /// The arguments are ignored. The result is always a MockLoginCallbackResult in its default
        /// CONNECTED / NULL state, delivered from the pool after Login has already returned.
        /// </summary>
        public void Login(string countryCode, string username, string password)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(e =>
            {
                // One response object is shared by every handler, so a change one handler makes is
                // seen by the ones after it.
                LoginCallbackResult response = new MockLoginCallbackResult();
                foreach (Action<LoginCallbackResult> callback in Snapshot(loginCallbacks))
                {
                    callback.Invoke(response);
                }
            });
        }

        public void RegisterLoginCallback(Action<LoginCallbackResult> callback)
        {
            lock (loginCallbacks) loginCallbacks.Add(callback);
        }

        public void UnregisterLoginCallback(Action<LoginCallbackResult> callback)
        {
            lock (loginCallbacks) loginCallbacks.Remove(callback);
        }

        /// <summary>
        /// The number is ignored and the call is reported CONNECTED synchronously, before true is
        /// returned. Resetting Packetloss first makes each call's quality reports start again from
        /// 2.
        /// </summary>
        public bool InitiateCall(string phoneNumber)
        {
            Packetloss = 0;

            callQualityTimer.Start();

            foreach (Action<CallStatusResponse> callback in callStatusCallbacks)
            {
                callback.Invoke(new CallStatusResponse() { CurrentStatus = CallStatus.CONNECTED });
            }

            return true;

        }

        /// <summary>
        /// Reports HOLD at once; UnHoldCall reports CONNECTED again, with no check that a call
        /// exists.
        /// </summary>
        public void HoldCall()
        {
            isHold = true;
            foreach (Action<CallStatusResponse> callback in callStatusCallbacks)
            {
                callback.Invoke(new CallStatusResponse() { CurrentStatus = CallStatus.HOLD });
            }
        }

        public void UnHoldCall()
        {
            isHold = false;
            foreach (Action<CallStatusResponse> callback in callStatusCallbacks)
            {
                callback.Invoke(new CallStatusResponse() { CurrentStatus = CallStatus.CONNECTED });
            }
        }

        /// <summary>
        /// Muting only sets the flag read by IsMuted; no status callback fires.
        /// </summary>
        public void MuteCall()
        {
            isMute = true;
        }

        public void UnMuteCall()
        {
            isMute = false;
        }

        /// <summary>
        /// Stops the quality reports, then reports IDLE with the SipCause read from MockBehavior at
        /// this moment.
        /// </summary>
        public void TerminateCall()
        {
            callQualityTimer.Stop();

            foreach (Action<CallStatusResponse> callback in callStatusCallbacks)
            {
                callback.Invoke(new CallStatusResponse() { CurrentStatus = CallStatus.IDLE ,SipCause = MockBehavior.SipCause});
            }
        }

        //Allows the integration layer of the softphone to register a callback that will be called when of the call state changes.
        public void RegisterCallStatusCallback(Action<CallStatusResponse> callback)
        {
            callStatusCallbacks.Add(callback);
        }
        public void UnregisterCallStatusCallback(Action<CallStatusResponse> callback)
        {
            callStatusCallbacks.Remove(callback);
        }

        public bool IsMuted
        {
            get
            {
                return isMute;
            }
        }

        public bool IsAbleToHold
        {
            get
            {
                return !isHold;
            }
        }

        public bool IsAbleToUnHold
        {
            get { return isHold; }
        }

        public bool IsCheckingUpgrade => checkingUpgrade;

        public void SendDtmf(string key) {}

        /// <summary>
        /// Reports DISCONNECTED with reason SRV_FORCE_LOGOUT. The login service in this document
        /// counts that reason as one that schedules a reconnect, provided it still wants to stay
        /// connected.
        /// </summary>
        public void Logout()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(e =>
            {
                LoginCallbackResult response = new MockLoginCallbackResult();
                response.Status = LoginCallbackStatus.DISCONNECTED;
                response.Reason = LoginCallbackReason.SRV_FORCE_LOGOUT;

                foreach (Action<LoginCallbackResult> callback in Snapshot(loginCallbacks))
                {
                    callback.Invoke(response);
                }
            });
        }

        public void UploadLogs()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(e =>
            {
                foreach (Action<LogStatus> callback in Snapshot(logStatusCallbacks))
                {
                    // MockBehavior.LogStatusResponse is read when the pool thread runs, not when
                    // UploadLogs was called.
                    callback.Invoke(MockBehavior.LogStatusResponse);
                }
            });
        }
        /// <summary>
        /// Register for log package / upload results.
        /// </summary>
        public void RegisterLogStatusCallback(Action<LogStatus> callback)
        {
            lock (logStatusCallbacks) logStatusCallbacks.Add(callback);
        }
        /// <summary>
        /// Unregister for log package / upload results.
        /// </summary>
        public void UnregisterLogStatusCallback(Action<LogStatus> callback)
        {
            lock (logStatusCallbacks) logStatusCallbacks.Remove(callback);
        }
        /// <summary>
        /// Passes the given object unchanged to every call-status handler on the caller's thread,
        /// so outside code can push any status, including ones the call methods never produce.
        /// </summary>
        public void PostCallStatusToCallbacks(CallStatusResponse status)
        {
            foreach (Action<CallStatusResponse> callback in callStatusCallbacks)
            {
                callback.Invoke(status);
            }
        }
        public void InitUserAgent() 
        {
           
        }

        public string GetTermsAndConditionsVersion()
        {
            return MockBehavior.TermsAndConditionsVersion;
        }

        public string GetDMParameter(string parameter)
        {
            return "";
        }

        public void EnterForeground() {}

        public void EnterBackground() {}

        public string GetHandoverNumber()
        {
            // Always the same fixed string, whatever the call state.
            return "0123456789";
        }


        public void RegisterCallQualityHandler(Action<CallQualityResponse> callback)
        {
            this.callQualityCallbacks.Add(callback);
        }

        public void UnregisterCallQualityHandler(Action<CallQualityResponse> callback)
        {
            this.callQualityCallbacks.Remove(callback);
        }


        public void SwitchToSpeaker()
        {
            
        }

        public void SwitchToEarphone()
        {
           
        }

        /// <summary>
        /// Virtual so subclasses can supply upgrade behaviour; here it does nothing and
        /// checkingUpgrade stays false.
        /// </summary>
        public virtual void CheckUpgrade() {}
    }
}
