// Stand-in for Android.Net (Uri, ConnectivityManager, Network, NetworkInfo) and Android.Net.Wifi
// (WifiManager, WifiInfo, SupplicantState): answers from the phone's Wi-Fi and mobile-data state.
using System;
using System.Collections.Generic;
using AndroidStub;

namespace Android.Net
{
    public abstract partial class Uri : Java.Lang.Object
    {
        public static Uri Parse(string uriString) => new StringUri(uriString);

        public static Uri WithAppendedPath(Uri baseUri, string pathSegment)
        {
            var s = baseUri.ToString();
            return Parse(s.EndsWith("/") ? s + pathSegment : s + "/" + pathSegment);
        }

        /// <summary>
        /// EscapeDataString also escapes ! ' ( ) and *, which Android's Uri.encode leaves as they
        /// are.
        /// </summary>
        public static string Encode(string s) => s == null ? null : global::System.Uri.EscapeDataString(s);

        public static string Decode(string s) => s == null ? null : global::System.Uri.UnescapeDataString(s);

        public abstract string Scheme { get; }

        // The part after "scheme://authority" (decoded segments joined by '/'), or after "scheme:" for opaque URIs.
        public abstract string Path { get; }

        public abstract string Authority { get; }

        public string LastPathSegment
        {
            get
            {
                var segments = PathSegments;
                return segments.Count == 0 ? null : segments[segments.Count - 1];
            }
        }

        public IList<string> PathSegments
        {
            get
            {
                var list = new List<string>();
                foreach (var s in (Path ?? "").Split('/'))
                    if (s.Length > 0)
                        list.Add(Decode(s));
                return list;
            }
        }

        public override bool Equals(object obj) => obj is Uri u && u.ToString() == ToString();

        public override int GetHashCode() => ToString().GetHashCode();

        sealed class StringUri : Uri
        {
            readonly string text;

            public StringUri(string text) { this.text = text; }

            public override string ToString() => text;

            public override string Scheme
            {
                get
                {
                    int colon = text.IndexOf(':');
                    int slash = text.IndexOf('/');
                    return colon > 0 && (slash < 0 || colon < slash) ? text.Substring(0, colon) : null;
                }
            }

            string Rest => Scheme == null ? text : text.Substring(Scheme.Length + 1);

            public override string Authority
            {
                get
                {
                    if (!Rest.StartsWith("//"))
                        return null;
                    int end = Rest.IndexOfAny(new[] { '/', '?', '#' }, 2);
                    return end < 0 ? Rest.Substring(2) : Rest.Substring(2, end - 2);
                }
            }

            /// <summary>
            /// Percent escapes are returned as written, and an opaque URI such as "mailto:x" yields
            /// its text after the colon; Android's getPath decodes the path and gives null for an
            /// opaque URI.
            /// </summary>
            public override string Path
            {
                get
                {
                    var rest = Rest;
                    if (rest.StartsWith("//"))
                    {
                        int slash = rest.IndexOf('/', 2);
                        rest = slash < 0 ? "" : rest.Substring(slash);
                    }
                    int end = rest.IndexOfAny(new[] { '?', '#' });
                    return end < 0 ? rest : rest.Substring(0, end);
                }
            }
        }
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1,
    }

    public partial class Network : Java.Lang.Object
    {
        internal Network(ConnectivityType type) { Type = type; }

        internal ConnectivityType Type { get; }

        public override bool Equals(object obj) => obj is Network n && n.Type == Type;

        public override int GetHashCode() => (int)Type;

        /// <summary>
        /// Fixed numbers per type, where Android prints the netId the system assigned.
        /// </summary>
        public override string ToString() => Type == ConnectivityType.Wifi ? "100" : "101";
    }

    public partial class NetworkInfo : Java.Lang.Object
    {
        internal NetworkInfo(ConnectivityType type, bool connected)
        {
            Type = type;
            IsConnected = connected;
        }

        public ConnectivityType Type { get; }

        public bool IsConnected { get; }

        public bool IsConnectedOrConnecting => IsConnected;

        /// <summary>
        /// Tied to IsConnected here; on Android a network can be available while not connected.
        /// </summary>
        public bool IsAvailable => IsConnected;

        public string TypeName => Type == ConnectivityType.Wifi ? "WIFI" : "MOBILE";

        public override string ToString() => "[type: " + TypeName + ", state: " + (IsConnected ? "CONNECTED" : "DISCONNECTED") + "]";
    }

    public partial class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";
        public const string ExtraNoConnectivity = "noConnectivity";

        static readonly Network wifi = new Network(ConnectivityType.Wifi);
        static readonly Network mobile = new Network(ConnectivityType.Mobile);

        // Wi-Fi when associated, else mobile data when on, else none.
        public NetworkInfo ActiveNetworkInfo
        {
            get
            {
                if (Phone.WifiConnected)
                    return new NetworkInfo(ConnectivityType.Wifi, true);
                return Phone.MobileData ? new NetworkInfo(ConnectivityType.Mobile, true) : null;
            }
        }

        public Network[] GetAllNetworks()
        {
            var list = new List<Network>();
            if (Phone.WifiConnected)
                list.Add(wifi);
            if (Phone.MobileData)
                list.Add(mobile);
            return list.ToArray();
        }

        public NetworkInfo GetNetworkInfo(Network network) => network == null ? null : GetNetworkInfo(network.Type);

        public NetworkInfo GetNetworkInfo(ConnectivityType type)
        {
            return new NetworkInfo(type, type == ConnectivityType.Wifi ? Phone.WifiConnected : Phone.MobileData);
        }

        // The network the process is bound to (null: it uses the default one).
        public Network BoundNetworkForProcess { get; private set; }

        /// <summary>
        /// Only records the choice and reports success; traffic is not rerouted, and Android's call
        /// can return false.
        /// </summary>
        public bool BindProcessToNetwork(Network network)
        {
            BoundNetworkForProcess = network;
            return true;
        }
    }
}

namespace Android.Net.Wifi
{
    public enum WifiState
    {
        Disabling = 0,
        Disabled = 1,
        Enabling = 2,
        Enabled = 3,
        Unknown = 4,
    }

    // The Wi-Fi supplicant's state (a Java enum: one instance per state).
    public sealed partial class SupplicantState : Java.Lang.Object
    {
        readonly string name;

        SupplicantState(string name) { this.name = name; }

        public static readonly SupplicantState Disconnected = new SupplicantState("DISCONNECTED");
        public static readonly SupplicantState Scanning = new SupplicantState("SCANNING");
        public static readonly SupplicantState Associating = new SupplicantState("ASSOCIATING");
        public static readonly SupplicantState Associated = new SupplicantState("ASSOCIATED");
        public static readonly SupplicantState Completed = new SupplicantState("COMPLETED");
        public static readonly SupplicantState Invalid = new SupplicantState("INVALID");
        public static readonly SupplicantState Uninitialized = new SupplicantState("UNINITIALIZED");

        public static bool IsValidState(SupplicantState state) => state != Uninitialized && state != Invalid;

        public override string ToString() => name;
    }

    public partial class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo(bool connected)
        {
            SupplicantState = connected ? SupplicantState.Completed : SupplicantState.Disconnected;
            NetworkId = connected ? 0 : -1;
            SSID = connected ? Phone.Ssid : "<unknown ssid>";
            BSSID = connected ? Phone.Bssid : null;
            Rssi = connected ? Phone.Rssi : -127;
        }

        public SupplicantState SupplicantState { get; }
        public int NetworkId { get; }
        public string SSID { get; }
        public string BSSID { get; }
        public int Rssi { get; }
    }

    public partial class WifiManager : Java.Lang.Object
    {
        public const string NetworkStateChangedAction = "android.net.wifi.STATE_CHANGE";
        public const string WifiStateChangedAction = "android.net.wifi.WIFI_STATE_CHANGED";
        public const string RssiChangedAction = "android.net.wifi.RSSI_CHANGED";
        public const string ExtraWifiState = "wifi_state";
        public const string ExtraNewRssi = "newRssi";

        public bool IsWifiEnabled => Phone.WifiEnabled;

        public WifiState WifiState => Phone.WifiEnabled ? WifiState.Enabled : WifiState.Disabled;

        public WifiInfo ConnectionInfo => new WifiInfo(Phone.WifiConnected);

        // The signal level 0..numLevels-1 of an RSSI: linear between -100 dBm (lowest) and -55 dBm (highest).
        public static int CalculateSignalLevel(int rssi, int numLevels)
        {
            const int min = -100, max = -55;
            if (rssi <= min)
                return 0;
            if (rssi >= max)
                return numLevels - 1;
            return (rssi - min) * (numLevels - 1) / (max - min);
        }
    }
}

namespace Android.Telephony
{
    public enum SimState
    {
        Unknown = 0,
        Absent = 1,
        PinRequired = 2,
        PukRequired = 3,
        NetworkLocked = 4,
        Ready = 5,
    }

    public enum CallState
    {
        Idle = 0,
        Ringing = 1,
        Offhook = 2,
    }

    public partial class TelephonyManager : Java.Lang.Object
    {
        public const string ActionPhoneStateChanged = "android.intent.action.PHONE_STATE";
        public const string ExtraState = "state";
        public const string ExtraStateIdle = "IDLE";
        public const string ExtraStateRinging = "RINGING";
        public const string ExtraStateOffhook = "OFFHOOK";
        public const string ExtraIncomingNumber = "incoming_number";

        public SimState SimState => Phone.SimState;
        public bool IsNetworkRoaming => Phone.Roaming;
        public string NetworkCountryIso => Phone.NetworkCountryIso;
        public string VoiceMailNumber => Phone.VoiceMailNumber;
        public string Line1Number => Phone.OwnNumber;
        public CallState CallState => Phone.CallState;
    }
}
