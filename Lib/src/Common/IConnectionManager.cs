/*
 * Contract for network state: captive-portal and internet flags, local IP addresses, a country
 * check, and switching between Wi-Fi-only and all-network use.
 */
using System.Collections.Generic;
using System.Net;

namespace Lib.Common
{
    public interface IConnectionManager
    {
        bool IsBehindCaptivePortal { get; }
        void StartCaptivePortalCheck();
        List<IPAddress> GetNetworkAddresses();
        void StartCountryCheck();
        void SetWifiOnlyAllowed();
        void SetAllNetworksAllowed();
        bool HasInternetConnection { get; }
    }
}
