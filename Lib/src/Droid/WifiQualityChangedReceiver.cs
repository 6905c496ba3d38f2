/*
 * Tells AndroidCallService whether Wi-Fi is connected. For the Wi-Fi state-change action it checks
 * the supplicant state and records the access point BSSID; for any other action it asks
 * ConnectivityManager whether the active network is a connected Wi-Fi network.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Lib.Common;

namespace Lib.Droid
{
    public class WifiQualityChangedReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Resolved lazily on the first broadcast that finds an ICallService registered, then kept;
        /// the cast requires that registration to be an AndroidCallService.
        /// </summary>
        private AndroidCallService _callService;

        public override void OnReceive(Context context, Intent intent)
        {
            if (_callService == null && IoC.Current.CanResolve<ICallService>())
            {
                _callService = (AndroidCallService)IoC.Current.Resolve<ICallService>();
            }

            // Broadcasts that arrive before the call service is registered are ignored.
            if (_callService == null)
            {
                return;
            }

            if (intent.Action == "android.net.wifi.STATE_CHANGE")
            {
                var wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);

                var info = wifiManager?.ConnectionInfo;

                if (info != null)
                {
                    var isValidState = SupplicantState.IsValidState(info.SupplicantState);
                    // Only a valid, Completed supplicant state counts as connected; e.g.
                    // Associating reports false.
                    if (isValidState && info.SupplicantState == SupplicantState.Completed)
                    {
                        _callService.WifiChanged(true);
                    }
                    else
                    {
                        _callService.WifiChanged(false);
                    }

                    // Updated on every state-change broadcast that has connection info, whatever
                    // the supplicant state.
                    _callService.LastBSSID = info.BSSID;
                }
            }
            else
            {
                var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);

                var info = connectivityManager?.ActiveNetworkInfo;

                // No active network, a disconnected one or a non-Wi-Fi one all report false.
                if (info == null || !info.IsConnected || info.Type != ConnectivityType.Wifi)
                {
                    _callService.WifiChanged(false);
                }
                else
                {
                    _callService.WifiChanged(true);
                }
            }
        }
    }
}
