// Stand-in for the phone the app runs on (its non-UI state): the data folder, the make and Android version,
// SIM and call state, Wi-Fi and mobile data, headset, proximity sensor and screen, granted permissions,
// notifications shown and URLs opened. Loaded from the "device" section of the run's data file (STUB_DATA);
// changed by the device's commands (or tests) through the Set... methods, which send the system broadcasts
// that the real phone sends for each change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Hardware;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Telephony;

namespace AndroidStub
{
    public static partial class Phone
    {
        static readonly object gate = new object();
        static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();
        static readonly HashSet<string> granted = new HashSet<string>();
        static readonly Dictionary<int, Notification> notifications = new Dictionary<int, Notification>();
        static readonly List<string> opened = new List<string>();

        static Phone()
        {
            Reload();
        }

        // Something the phone did (a broadcast sent, a service started, a notification shown...).
        public static event Action<string> Logged;

        internal static void Log(string line) => Logged?.Invoke(line);

        // The "device" section of the data file as loaded (null when there is none).
        public static JsonElement? Data { get; private set; }

        public static string DataDir { get; private set; }
        public static string PackageName { get; private set; }
        public static string VersionName { get; private set; }
        public static int VersionCode { get; private set; }
        public static string Brand { get; private set; }
        public static string Model { get; private set; }
        public static string Release { get; private set; }
        public static int SdkInt { get; private set; }

        public static string OwnNumber { get; private set; }
        public static string VoiceMailNumber { get; private set; }
        public static SimState SimState { get; private set; }
        public static string NetworkCountryIso { get; private set; }
        public static bool Roaming { get; private set; }
        public static CallState CallState { get; private set; }

        public static bool WifiEnabled { get; private set; }
        // Associated with an access point (supplicant state Completed).
        public static bool WifiConnected { get; private set; }
        public static string Ssid { get; private set; }
        public static string Bssid { get; private set; }
        public static int Rssi { get; private set; }
        public static bool MobileData { get; private set; }

        public static bool HeadsetPlugged { get; private set; }
        public static float ProximityDistance { get; private set; }
        public static bool ScreenOn { get; private set; } = true;

        public static IReadOnlyDictionary<int, Notification> Notifications
        {
            get { lock (gate) return new Dictionary<int, Notification>(notifications); }
        }

        public static IReadOnlyList<string> OpenedUrls
        {
            get { lock (gate) return opened.ToList(); }
        }

        public static event Action NotificationsChanged;

        // (Re)loads the phone from the data file and the app's manifest: everything set before is reset.
        public static void Reload()
        {
            lock (gate)
            {
                DataDir = System.Environment.GetEnvironmentVariable("ANDROID_DATA_DIR");
                if (string.IsNullOrEmpty(DataDir))
                    DataDir = Path.Combine(Directory.GetCurrentDirectory(), "data");
                Directory.CreateDirectory(DataDir);

                var manifest = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
                XNamespace android = "http://schemas.android.com/apk/res/android";
                var root = File.Exists(manifest) ? XDocument.Load(manifest).Root : null;
                PackageName = (string)root?.Attribute("package") ?? "com.example.app";
                VersionName = (string)root?.Attribute(android + "versionName") ?? "1.0";
                VersionCode = int.TryParse((string)root?.Attribute(android + "versionCode"), out var code) ? code : 1;

                Data = null;
                var path = System.Environment.GetEnvironmentVariable("STUB_DATA");
                if (!string.IsNullOrEmpty(path) && File.Exists(path))
                {
                    using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                    {
                        if (doc.RootElement.TryGetProperty("device", out var device))
                            Data = device.Clone();
                    }
                }

                Brand = Text("brand") ?? "Generic";
                Model = Text("model") ?? "Phone";
                Release = Text("release") ?? "8.0.0";
                SdkInt = Number("sdk") ?? 26;
                OwnNumber = Text("ownNumber");
                VoiceMailNumber = Text("voiceMailNumber");
                SimState = Enum.TryParse<SimState>(Text("simState"), true, out var sim) ? sim : SimState.Ready;
                NetworkCountryIso = Text("networkCountryIso") ?? "";
                Roaming = Flag("roaming") ?? false;
                CallState = CallState.Idle;
                var wifi = Data.HasValue && Data.Value.TryGetProperty("wifi", out var w) ? w : default;
                WifiEnabled = Flag("enabled", wifi) ?? true;
                WifiConnected = WifiEnabled;
                Ssid = Text("ssid", wifi) ?? "\"Home\"";
                Bssid = Text("bssid", wifi) ?? "02:00:00:00:00:01";
                Rssi = Number("rssi", wifi) ?? -55;
                MobileData = Flag("mobileData") ?? true;
                HeadsetPlugged = false;
                ProximityDistance = 5f;
                ScreenOn = true;

                granted.Clear();
                if (Data.HasValue && Data.Value.TryGetProperty("permissions", out var perms))
                    foreach (var p in perms.EnumerateArray())
                        granted.Add(p.GetString());
                notifications.Clear();
                opened.Clear();
                services.Clear();
            }
            Android.Content.ContactsStore.Load(Data);
        }

        static string Text(string name, JsonElement? section = null)
        {
            var s = section ?? Data;
            return s.HasValue && s.Value.ValueKind == JsonValueKind.Object && s.Value.TryGetProperty(name, out var v) && v.ValueKind != JsonValueKind.Null ? v.ToString() : null;
        }

        static int? Number(string name, JsonElement? section = null) => int.TryParse(Text(name, section), out var n) ? n : (int?)null;

        static bool? Flag(string name, JsonElement? section = null) => bool.TryParse(Text(name, section), out var b) ? b : (bool?)null;

        // The system services the app asks for by name (one instance each); the UI half adds its own with SetSystemService.
        public static Java.Lang.Object GetSystemService(string name)
        {
            lock (gate)
            {
                if (!services.TryGetValue(name, out var service))
                {
                    switch (name)
                    {
                        case Context.TelephonyService: service = new TelephonyManager(); break;
                        case Context.WifiService: service = new WifiManager(); break;
                        case Context.ConnectivityService: service = new ConnectivityManager(); break;
                        case Context.SensorService: service = new SensorManager(); break;
                        case Context.PowerService: service = new PowerManager(); break;
                        case Context.NotificationService: service = new NotificationManager(); break;
                        case Context.AudioService: service = new Android.Media.AudioManager(); break;
                        default: return null;
                    }
                    services[name] = service;
                }
                return service;
            }
        }

        public static void SetSystemService(string name, Java.Lang.Object service)
        {
            lock (gate)
                services[name] = service;
        }

        // Permissions: granted when the data file lists them or the user allowed them at the prompt.
        public static bool HasPermission(string permission)
        {
            lock (gate)
                return granted.Contains(permission);
        }

        public static void Grant(string permission)
        {
            lock (gate)
                granted.Add(permission);
        }

        public static void Revoke(string permission)
        {
            lock (gate)
                granted.Remove(permission);
        }

        internal static void PostNotification(int id, Notification notification)
        {
            lock (gate)
                notifications[id] = notification;
            Log("notification " + id + ": " + notification);
            NotificationsChanged?.Invoke();
        }

        internal static void CancelNotification(int id)
        {
            bool removed;
            lock (gate)
                removed = notifications.Remove(id);
            if (removed)
            {
                Log("notification " + id + " removed");
                NotificationsChanged?.Invoke();
            }
        }

        // A URL (web page, tel: dial) the app handed to another app to open.
        public static void Open(string url)
        {
            lock (gate)
                opened.Add(url);
            Log("opened: " + url);
        }

        static void Broadcast(Intent intent) => Application.Context.SendBroadcast(intent);

        // Wi-Fi switched on (associated with the access point, at the given signal strength) or off.
        public static void SetWifi(bool on, int? rssi = null)
        {
            lock (gate)
            {
                WifiEnabled = on;
                WifiConnected = on;
                if (rssi.HasValue)
                    Rssi = rssi.Value;
            }
            Broadcast(new Intent(WifiManager.WifiStateChangedAction).PutExtra(WifiManager.ExtraWifiState, (int)(on ? WifiState.Enabled : WifiState.Disabled)));
            Broadcast(new Intent(WifiManager.NetworkStateChangedAction));
            Broadcast(new Intent(ConnectivityManager.ConnectivityAction).PutExtra(ConnectivityManager.ExtraNoConnectivity, !on && !MobileData));
        }

        public static void SetRssi(int rssi)
        {
            lock (gate)
                Rssi = rssi;
            Broadcast(new Intent(WifiManager.RssiChangedAction).PutExtra(WifiManager.ExtraNewRssi, rssi));
        }

        public static void SetMobileData(bool on)
        {
            lock (gate)
                MobileData = on;
            Broadcast(new Intent(ConnectivityManager.ConnectivityAction).PutExtra(ConnectivityManager.ExtraNoConnectivity, !on && !WifiConnected));
        }

        // A GSM call ringing, answered (offhook) or ended (idle) on the phone.
        public static void SetCallState(CallState state, string number = null)
        {
            lock (gate)
                CallState = state;
            var extra = state == CallState.Ringing ? TelephonyManager.ExtraStateRinging : state == CallState.Offhook ? TelephonyManager.ExtraStateOffhook : TelephonyManager.ExtraStateIdle;
            var intent = new Intent(TelephonyManager.ActionPhoneStateChanged).PutExtra(TelephonyManager.ExtraState, extra);
            if (number != null)
                intent.PutExtra(TelephonyManager.ExtraIncomingNumber, number);
            Broadcast(intent);
        }

        public static void SetHeadset(bool plugged)
        {
            lock (gate)
                HeadsetPlugged = plugged;
            Broadcast(new Intent(Intent.ActionHeadsetPlug).PutExtra("state", plugged ? 1 : 0).PutExtra("name", "Headset").PutExtra("microphone", 1));
        }

        // The proximity sensor reads this distance in cm (0 is near); listeners hear it, the screen follows wake locks.
        public static void SetProximity(float distance)
        {
            lock (gate)
                ProximityDistance = distance;
            ((SensorManager)GetSystemService(Context.SensorService)).Report(SensorType.Proximity, distance);
            UpdateScreen();
        }

        static readonly List<PowerManager.WakeLock> held = new List<PowerManager.WakeLock>();

        internal static void WakeLockChanged(PowerManager.WakeLock wakeLock)
        {
            lock (gate)
            {
                held.Remove(wakeLock);
                if (wakeLock.IsHeld)
                    held.Add(wakeLock);
            }
            UpdateScreen();
        }

        static void UpdateScreen()
        {
            bool on;
            // Only a distance of exactly 0 counts as near in this stub; Android treats any reading
            // below its proximity threshold (at most 5 cm) as near, so 3 cm turns the screen off
            // there but not here.
            lock (gate)
                on = !(ProximityDistance == 0 && held.Any(l => (l.Flags & WakeLockFlags.ProximityScreenOff) != 0));
            if (on != ScreenOn)
            {
                ScreenOn = on;
                Log("screen " + (on ? "on" : "off"));
            }
        }

        // A broadcast the device sends: the phone-state, headset and Wi-Fi ones change the phone's state first;
        // values that read as numbers or true/false cross as int and bool extras.
        public static void Send(string action, IDictionary<string, string> extras)
        {
            extras = extras ?? new Dictionary<string, string>();
            extras.TryGetValue("state", out var state);
            if (action == TelephonyManager.ActionPhoneStateChanged && state != null)
            {
                extras.TryGetValue(TelephonyManager.ExtraIncomingNumber, out var number);
                SetCallState(state == TelephonyManager.ExtraStateRinging ? CallState.Ringing : state == TelephonyManager.ExtraStateOffhook ? CallState.Offhook : CallState.Idle, number);
                return;
            }
            if (action == Intent.ActionHeadsetPlug && state != null)
            {
                SetHeadset(state == "1");
                return;
            }
            var intent = new Intent(action);
            foreach (var kv in extras)
            {
                if (int.TryParse(kv.Value, out var i))
                    intent.PutExtra(kv.Key, i);
                else if (bool.TryParse(kv.Value, out var b))
                    intent.PutExtra(kv.Key, b);
                else
                    intent.PutExtra(kv.Key, kv.Value);
            }
            Broadcast(intent);
        }
    }
}

namespace AndroidStub
{
    public static partial class Phone
    {
        // The DTMF tone sounding now (null: none).
        public static Android.Media.Tone? PlayingTone { get; internal set; }
    }
}
