/*
 * Answers network questions for the shared settings layer on Android. CheckInternet makes a
 * blocking HTTP request and reports true only on a 200 response. HasWifi and CheckWifiQuality both
 * read the connection info of the WifiManager fetched once in the constructor. A successful
 * HasWifi also calls the app director's CheckForceWifi before returning.
 */
using System;
using Android.Net.Wifi;
using Java.Net;
using Lib.Common;
using Lib.Common.Settings;

namespace Lib.Droid
{
    public class AndroidSettingsManager : SettingsManager
    {
        private WifiManager _wm;
        private IConnectionManager _connectionManager;

        public AndroidSettingsManager()
        {
            _connectionManager = IoC.Current.Resolve<IConnectionManager>();
            _wm = (WifiManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.WifiService);
        }

        /// <summary>
        /// Blocks the calling thread for up to the connect and read timeouts, so it should not be
        /// called on the UI thread.
        /// </summary>
        public override bool CheckInternet()
        {
            // The URL and connection are created before the try, so a failure here reaches the
            // caller rather than returning false.
            HttpURLConnection urlConnection = (HttpURLConnection)new URL(Constants.UrlToPing).OpenConnection();
            bool result = false;
            try
            {
                Logger.Writeline("Checking network connection...");
                // The connect step and reading the response each wait at most 9000 ms.
                urlConnection.ConnectTimeout = 9000;
                urlConnection.ReadTimeout = 9000;
                urlConnection.Connect();
                // Any status other than 200, or any exception while connecting or reading, leaves
                // the result false.
                result = (int)urlConnection.ResponseCode == 200;
            }
            catch (Exception)
            {

            }
            finally
            {
                // Disconnect runs whether the request worked or threw.
                urlConnection.Disconnect();
            }

            if (result)
            {
                Logger.Writeline("Connection OK");
            }
            else
            {
                Logger.Writeline("Connection unavailable");
            }

            return result;
        }

        public override bool HasWifi()
        {
            if (_wm.IsWifiEnabled)
            {
                // Wi-Fi being switched on is not enough; the current connection is checked as
                // well.
                WifiInfo currentWifi = _wm.ConnectionInfo;
                if (currentWifi == null)
                {
                    return false;
                }
                else if (currentWifi.NetworkId == -1 || currentWifi.SupplicantState != SupplicantState.Completed)
                {
                    Logger.Writeline("HasWifi is false, connection status is " + currentWifi.SupplicantState);
                    return false;
                }
                else
                {
                    // This runs only when Wi-Fi is connected, as a side effect of the check.
                    IoC.Current.Resolve<IAppDirector>().CheckForceWifi();
                    Logger.Writeline("HasWifi is true, connection status is " + currentWifi.SupplicantState);
                    return true;
                }
            }
            else
            {
                Logger.Writeline("HasWifi is false");
                return false;
            }
        }

        public override NetworkQuality CheckWifiQuality()
        {
            NetworkQuality quality;
            // With three levels, CalculateSignalLevel maps the RSSI onto 0, 1 or 2, which become
            // BAD, MEDIOCRE and GOOD in that order.
            switch (WifiManager.CalculateSignalLevel(_wm.ConnectionInfo.Rssi, 3))
            {
                case 0:
                    quality = NetworkQuality.BAD;
                    break;
                case 1:
                    quality = NetworkQuality.MEDIOCRE;
                    break;
                case 2:
                    quality = NetworkQuality.GOOD;
                    break;
                // Any other level is treated as BAD.
                default:
                    quality = NetworkQuality.BAD;
                    break;
            }
            return quality;
        }
    }
}
