/*
 * Receives headset-plug broadcasts and notifies the static CallViewActivity only when the plug
 * state actually flips, comparing against the last known state kept in this receiver instance.
 */
using Android.App;
using Android.Content;
using Android.Media;
using App.Droid.Activities.MainApplication;
using Lib.Droid;
using System;

namespace App.Droid.Recievers
{
    /// <summary>
    /// This class tracks whether a headset is plugged in and notifies the call view when that state changes
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    public class HeadsetBroadcastReceiver : BroadcastReceiver
    {
        public static CallViewActivity Activity;

        /// <summary>
        /// Starts false, so a first broadcast reporting unplugged is ignored and one reporting
        /// plugged is passed on.
        /// </summary>
        private bool _headsetConnected;

        public override void OnReceive(Context context, Intent intent)
        {
            if (intent.Action == AudioManager.ActionHeadsetPlug)
            {
                if (intent.HasExtra("state"))
                {
                    // A state of 0 clears the flag and 1 sets it. A repeat of the current state,
                    // or any other value, changes nothing, and a null Activity just drops the
                    // notification.
                    if (_headsetConnected && intent.GetIntExtra("state", 0) == 0)
                    {
                        _headsetConnected = false;
                        Activity?.HeadsetStateChanged(_headsetConnected);
                    }
                    else if (!_headsetConnected && intent.GetIntExtra("state", 0) == 1)
                    {
                        _headsetConnected = true;
                        Activity?.HeadsetStateChanged(_headsetConnected);
                    }
                }
            }
        }
    }
}
