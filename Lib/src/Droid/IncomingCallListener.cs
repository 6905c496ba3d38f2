/*
 * Passes phone-call state changes to three static handlers that other code assigns. The receiver
 * reads the telephony state extra and invokes one handler each for ringing, off-hook and idle.
 */
using System;
using Android.Content;
using Android.Telephony;
using Android.Widget;
using Lib.Common;

namespace Lib.Droid
{
    public class IncomingCallListener : BroadcastReceiver
    {
        /// <summary>
        /// Static, so every receiver instance the system creates calls the same handlers.
        /// </summary>
        public static Action IncomingCallHandler;
        public static Action IncomingCallPickedUpHandler;
        public static Action IncomingCallEndedHandler;

        public override void OnReceive(Context context, Intent intent)
        {
            // Intents without extras are ignored.
            if (intent.Extras != null)
            {
                string state = intent.GetStringExtra(TelephonyManager.ExtraState);
                // Any other state value, or a handler left unassigned, results in no call.
                if (state == TelephonyManager.ExtraStateRinging)
                {
                    IncomingCallHandler?.Invoke();

                }
                else if (state == TelephonyManager.ExtraStateOffhook)
                {
                    IncomingCallPickedUpHandler?.Invoke();
                }
                else if (state == TelephonyManager.ExtraStateIdle)
                {
                    IncomingCallEndedHandler?.Invoke();
                }
            }
        }
    }
}
