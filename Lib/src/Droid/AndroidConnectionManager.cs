/*
 * Android implementation of network queries and controls. HasInternetConnection reads the active
 * network from the connectivity manager. On Android M and later, SetWifiOnlyAllowed and
 * SetAllNetworksAllowed bind the whole process to a Wi-Fi network and release it again, and that
 * binding changes what HasInternetConnection reports. StartCaptivePortalCheck resets
 * IsBehindCaptivePortal and arms a one-shot timer whose callback requests a test URL and sets the
 * flag, so the flag reads false until the check ends. GetNetworkAddresses lists the device's
 * usable addresses, using IsPrivateIPv6 as a filter.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Net;
using Android.OS;
using Lib.Common;
using Lib.Common.Settings;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using Java.Net;
using Java.Util;

namespace Lib.Droid
{
	public class AndroidConnectionManager : IConnectionManager
	{
		public AndroidConnectionManager()
		{
		    IsBehindCaptivePortal = false;
		    captivePortalTimer = new System.Timers.Timer();
		    // A single 1.5-second shot: with AutoReset false, each StartCaptivePortalCheck leads
		    // to at most one check.
		    captivePortalTimer.Interval = 1500;
		    captivePortalTimer.AutoReset = false;
            // Elapsed fires on a thread-pool thread, so the blocking HTTP request stays off the UI
            // thread.
            captivePortalTimer.Elapsed += (object sender, ElapsedEventArgs args) => ExecuteCaptivePortalCheck();
		}

	    private bool _isBehindCaptivePortal;
		public bool IsBehindCaptivePortal {
		    get
		    {
		        return _isBehindCaptivePortal;
		    }
		    private set
		    {
		        _isBehindCaptivePortal = value;
		    }
        }

		public bool HasInternetConnection
        {
            get
            {
                var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
                var activeConnection = connectivityManager.ActiveNetworkInfo;
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                {
                    var boundForProcess = connectivityManager.BoundNetworkForProcess;
                    // While the process is bound to a network, a connection counts only if the
                    // active network is Wi-Fi. For example, bound to Wi-Fi with mobile data active
                    // gives false; unbound with mobile data gives true.
                    return (activeConnection != null) && activeConnection.IsConnected && ((boundForProcess == null) || (activeConnection.Type == ConnectivityType.Wifi));
                }

                return (activeConnection != null) && activeConnection.IsConnected;
            }
        }

	    private System.Timers.Timer captivePortalTimer;

	    private void ExecuteCaptivePortalCheck()
	    {
	        // OpenConnection only creates the object; no network traffic happens until Connect.
	        HttpURLConnection urlConnection = (HttpURLConnection)new URL(Constants.CaptivePortalTestUrl).OpenConnection();
            try
            {
                Logger.Writeline("Checking captive portal");
                // 2000 ms limits only the connect step; reading ResponseCode uses the default read
                // timeout.
                urlConnection.ConnectTimeout = 2000;
                urlConnection.Connect();

                // Only HTTP 204 counts as open internet. Any other code, such as a 200 from a
                // login page, marks a captive portal.
                IsBehindCaptivePortal = urlConnection.ResponseCode != 204;
                Logger.Writeline("Captive portal check returned " + IsBehindCaptivePortal.ToString());
            }
            catch (System.Exception)
            {
                Logger.Writeline("Captive portal check exception, probably not a captive portal");
                // Any failure, including a connect timeout, leaves the flag false.
                IsBehindCaptivePortal = false;
            }
            finally
            {
                // Runs on success and on failure. The connection is created before the try, so an
                // error in OpenConnection never reaches this line.
                urlConnection.Disconnect();
            }
        }

        public void StartCaptivePortalCheck()
        {
            // Cleared first, so readers see false until the new check finishes. Stopping before
            // starting restarts the 1.5-second countdown when a check is already pending.
            IsBehindCaptivePortal = false;
            captivePortalTimer.Stop();
            captivePortalTimer.Start();
            Logger.Writeline("Starting captive portal timer");
        }

        public bool CheckInternetConnection()
        {
            throw new NotSupportedException();
        }

        public NetworkQuality CheckNetworkQuality()
        {
            throw new NotSupportedException();
        }

        public bool CheckWifiConnection()
        {
            throw new NotSupportedException();
        }

        public List<IPAddress> GetNetworkAddresses()
        {
            var addresses = new List<IPAddress>();

            // Walks the Java enumeration of interfaces until HasMoreElements turns false.
            IEnumeration interfaces = NetworkInterface.NetworkInterfaces;
            while (interfaces.HasMoreElements)
            {
                var networkInterface = (NetworkInterface)interfaces.NextElement();

                if (networkInterface.IsLoopback)
                    continue;    // Don't want to broadcast to the loopback interface

                IEnumeration inetaddresses = networkInterface.InetAddresses;
			    while (inetaddresses.HasMoreElements)
			    {
			        var address = (InetAddress)inetaddresses.NextElement();

			        // Link-local, unique local and carrier (100.64.0.0/10) addresses are skipped
			        // together with loopback and multicast.
			        if (address.IsLoopbackAddress || address.IsMulticastAddress || IsPrivateIPv6(IPAddress.Parse(address.HostAddress)))
			        {
			            Logger.Writeline("Skipping IP address: " + address.HostAddress);
			            continue;
			        }

			        // The Java address is parsed again from its text form into a .NET IPAddress.
			        addresses.Add(IPAddress.Parse(address.HostAddress));
			        Logger.Writeline("Found IP address: " + address.HostAddress);
			    }
            }

            return addresses;
        }

        public void StartCountryCheck()
        {
        }

        public void SetWifiOnlyAllowed()
        {
            // Android: http://developer.android.com/training/basics/network-ops/managing.html
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
                // Binds to each Wi-Fi network in turn, so when there are several, the last one
                // listed stays bound.
                foreach (Network network in connectivityManager.GetAllNetworks())
                {
                    NetworkInfo networkInfo = connectivityManager.GetNetworkInfo(network);
                    if (networkInfo != null && networkInfo.Type == ConnectivityType.Wifi)
                        connectivityManager.BindProcessToNetwork(network);
                }
            }
        }

        public void SetAllNetworksAllowed()
        {
            // Android: http://developer.android.com/training/basics/network-ops/managing.html
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                (Application.Context.GetSystemService(Android.Content.Context.ConnectivityService) as ConnectivityManager).BindProcessToNetwork(null);
            }
        }

        /// <summary>
        /// The first group is taken before the address family is checked; for IPv4 it holds the
        /// whole dotted address, and only a carrier address (100.64.0.0/10) gives true.
        /// </summary>
        public bool IsPrivateIPv6(IPAddress address)
        {
            //Take the first group of the address, for instance fe80 of fe80::bd4:ac6f:7d5c:7954
            String ipv6 = address.ToString().Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries)[0];

            //Check if this is an IPv6 address or an IPv4 address
            if (address.AddressFamily != AddressFamily.InterNetworkV6)
            {
                // Do not allow carrier-ip's (100.64.0.0/10) either
                var bytes = address.GetAddressBytes();
                return bytes[0] == 100 && (bytes[1] & 0xC0) == 64;
            }

            // IsIPv6SiteLocal covers the fec0::/10 block.
            if (address.IsIPv6SiteLocal)
                return true;

            //some IPv6 addresses aren't covered by IPv6SiteLocal so for safety, also check if the 
            //first group is fc.., fd.. or fe80.
            if (ipv6.Substring(0, 2).Equals("fc") && (ipv6.Length >= 4))
                return true;

            // A first group starting with fc or fd and at least four characters long, such as fd12
            // in fd12:3456::1, counts as private.
            if (ipv6.Substring(0, 2).Equals("fd") && (ipv6.Length >= 4))
                return true;

            // Matches only a first group of exactly fe80.
            if (ipv6.Equals("fe80"))
                return true;

            // Do not allow carrier-ip's
            if (ipv6.Equals("100"))
                return true;

            // Anything else, for example an address whose first group is 2001, is kept.
            return false;
        }
	}
}
