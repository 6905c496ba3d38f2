/*
 * Reads the SSID and signal strength of the device's current Wi-Fi connection. Both properties
 * query the system services again on every read and keep no state between calls. They branch on
 * API level: from M onward they scan every network the connectivity manager lists for a connected
 * Wi-Fi entry, and on older versions they ask for the Wi-Fi network type directly. Once a
 * connected Wi-Fi network is found, the values come from the Wi-Fi manager's current connection
 * info, not from the matched network object.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Lib.Common;

namespace Lib.Droid
{
    public class AndroidWifiHelper : IWifiHelper
    {
        public string CurrentSSID
        {
            get
            {
                string ssid = null;
                ConnectivityManager connManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
                // API 23 and later look through all networks. Older versions use the Wi-Fi
                // network-type lookup, which is deprecated on newer platforms.
                if(Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {

                    // An empty array skips the loop, so the result stays null.
                    Android.Net.Network[] networks = connManager.GetAllNetworks();

                    foreach (var network in networks)
                    {
                        NetworkInfo ntwInfo = connManager.GetNetworkInfo(network);

                        // Only a connected Wi-Fi network counts; cellular, disconnected or vanished
                        // entries are skipped.
                        if (ntwInfo != null && ntwInfo.Type == ConnectivityType.Wifi && ntwInfo.IsConnected == true)
                        {
                            // The Wi-Fi manager reports the one current connection, so the matched
                            // network only gates this lookup; which network matched is never used.
                            WifiManager wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
                            WifiInfo wifiInfo = wifiManager.ConnectionInfo;
                            if (wifiInfo != null)
                            {
                                if (!string.IsNullOrEmpty(wifiInfo.SSID))
                                {
                                    // The SSID is taken as WifiInfo reports it; the first
                                    // non-empty one ends the search.
                                    ssid = wifiInfo.SSID;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The null-conditional makes a missing Wi-Fi entry compare as null rather than
                    // true, so the branch is skipped instead of throwing.
                    if (connManager.GetNetworkInfo(ConnectivityType.Wifi)?.IsConnected == true)
                    {
                        WifiManager wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
                        WifiInfo wifiInfo = wifiManager.ConnectionInfo;
                        if (wifiInfo != null)
                        {
                            if (!string.IsNullOrEmpty(wifiInfo.SSID))
                            {
                                ssid = wifiInfo.SSID;
                            }
                        }
                    }
                }
                // null means no connected Wi-Fi with a readable SSID was found.
                return ssid;
            }
        }

        /// <summary>
        /// Returns the raw RSSI in dBm, unlike the settings manager's quality check, which buckets
        /// it into three levels.
        /// </summary>
        public int CurrentWifiStrength
        {
            get
            {
                ConnectivityManager connManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
                if(Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    Android.Net.Network[] networks = connManager.GetAllNetworks();

                    foreach (var network in networks)
                    {
                        NetworkInfo ntwInfo = connManager.GetNetworkInfo(network);

                        // This is the same gate as in CurrentSSID, but it returns at the first
                        // match that has connection info and never checks the SSID. A connected
                        // link with an empty SSID still yields a strength here, even though
                        // CurrentSSID would report null for it.
                        if (ntwInfo != null && ntwInfo.Type == ConnectivityType.Wifi && ntwInfo.IsConnected == true)
                        {
                            WifiManager wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
                            WifiInfo wifiInfo = wifiManager.ConnectionInfo;
                            if (wifiInfo != null)
                            {
                                // RSSI is in dBm and normally negative, e.g. -60.
                                return wifiInfo.Rssi;
                            }
                        }
                    }
                }
                else
                {
                    // The pre-M path mirrors the one in CurrentSSID and falls through to 0 when
                    // Wi-Fi is absent or not connected.
                    if (connManager.GetNetworkInfo(ConnectivityType.Wifi)?.IsConnected == true)
                    {
                        WifiManager wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
                        WifiInfo wifiInfo = wifiManager.ConnectionInfo;
                        if (wifiInfo != null)
                        {
                            return wifiInfo.Rssi;
                        }
                    }
                }

                // 0 means no connected Wi-Fi was found; real readings are negative dBm values.
                return 0;
            }
        }
    }
}
