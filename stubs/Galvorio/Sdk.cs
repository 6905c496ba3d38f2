// Stand-in for the VoIP SDK's side of the network (the IMS servers, the DM server, the upgrade server): what the
// SDK stand-in reads from the run's data file (STUB_DATA: "accounts" for IMS credentials, "sdk" for callees, DM
// values, upgrade and QoS), and the state it keeps in memory, readable by the device and by tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;

namespace GalvorioStub
{
    public static class Sdk
    {
        /// <summary>Delays of the stand-in's answers, in milliseconds.</summary>
        public static int LoginDelay = 100;
        public static int DialDelay = 100;
        public static int RingDelay = 300;
        public static int AnswerDelay = 700;
        public static int QosInterval = 2000;

        /// <summary>The IMS account logged in, null when logged out.</summary>
        public static string LoggedInAccount { get; internal set; }
        /// <summary>The last call placed (its Muted, SipCause...).</summary>
        public static Com.Galvorio.Rcs.Call.CallSession LastCall { get; internal set; }
        /// <summary>Every DTMF digit sent in a call, in order.</summary>
        public static List<string> SentDtmf { get; } = new List<string>();
        /// <summary>Audio route chosen with SwitchSpeakerTo (1 speaker, 3 earpiece, 0 none yet).</summary>
        public static int SpeakerRoute { get; internal set; }
        public static bool Foreground { get; internal set; }
        /// <summary>Settings given with LoginApi/CallApi.SetConfig and CaasSockCfg, by key.</summary>
        public static Dictionary<int, string> LoginConfig { get; } = new Dictionary<int, string>();
        public static Dictionary<int, string> CallConfig { get; } = new Dictionary<int, string>();
        public static Dictionary<int, string> SockConfig { get; } = new Dictionary<int, string>();
        public static bool CSCallHoldVoip { get; internal set; }
        public static Com.Galvorio.Rcs.Tls.DefaultTlsHelper Tls { get; internal set; }
        public static Com.Galvorio.Rcs.Stg.NatStgHelper Stg { get; internal set; }
        public static string DMVersion { get; internal set; }
        /// <summary>Sizes of the log uploads asked for.</summary>
        public static List<int> LogUploads { get; } = new List<int>();

        /// <summary>The context given to the SDK's Init calls; its local broadcasts go there.</summary>
        internal static Context Context;

        /// <summary>Runs a step of the SDK on the main looper after a delay, as the SDK's callbacks arrive.</summary>
        internal static void Post(int delay, Action step)
        {
            new Handler(Looper.MainLooper).PostDelayed(step, delay);
        }

        internal static void Broadcast(Intent intent)
        {
            LocalBroadcastManager.GetInstance(Context ?? Android.App.Application.Context).SendBroadcast(intent);
        }

        static JsonElement Section(string name)
        {
            string path = Environment.GetEnvironmentVariable("STUB_DATA");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return default;
            }
            using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                return doc.RootElement.TryGetProperty(name, out var section) ? section.Clone() : default;
            }
        }

        static string Text(JsonElement element, string name)
        {
            if (element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out var value))
            {
                return value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText();
            }
            return null;
        }

        /// <summary>The IMS registration: an account of a line in "accounts" with its password.</summary>
        internal static bool Registers(string account, string password)
        {
            var accounts = Section("accounts");
            if (accounts.ValueKind != JsonValueKind.Array)
            {
                return false;
            }
            foreach (var user in accounts.EnumerateArray())
            {
                if (!user.TryGetProperty("lines", out var lines) || lines.ValueKind != JsonValueKind.Array)
                {
                    continue;
                }
                foreach (var line in lines.EnumerateArray())
                {
                    if (Text(line, "imsAccount") == account && Text(line, "imsPassword") == password)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>"busy", "unknown", "noanswer" from "sdk.callees", or null for a callee who answers.</summary>
        internal static string Callee(string number)
        {
            return Field(number, "callees");
        }

        /// <summary>A field of "sdk", e.g. "handoverNumber", "logUpload"; or of "sdk.qos" (delay, jitter, lostRatio).</summary>
        internal static string Field(string field, string inner = null)
        {
            var sdk = Section("sdk");
            if (inner != null)
            {
                sdk = sdk.ValueKind == JsonValueKind.Object && sdk.TryGetProperty(inner, out var section) ? section : default;
            }
            return Text(sdk, field);
        }
    }
}
