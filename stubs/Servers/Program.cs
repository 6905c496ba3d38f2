// Stand-in for the operator's servers, as a program: serves on fixed ports of 127.0.0.1 and prints the settings
// (environment variables) that point the app at it.
// Usage: dotnet run --project stubs/Servers -- [data file, default $STUB_DATA] [file to write the settings to]
//        [state file: the linked devices, kept from one run to the next]
using System;
using System.IO;
using System.Linq;

namespace Stubs.Servers
{
    public static class Program
    {
        public const int HttpPort = 18080;
        public const int HttpsPort = 18443;
        public const int StunPort = 10002;

        public static void Main(string[] args)
        {
            var dataFile = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("STUB_DATA") ?? "stubs/sample-data.json";
            // The sample deployment's secrets, unless the environment sets them (key 32 bytes, IVs 16).
            var key = Environment.GetEnvironmentVariable("GalvorioAESKeyString") ?? "SampleGalvorioAesKey-32bytes-000";
            var iv = Environment.GetEnvironmentVariable("GalvorioAESIVString") ?? "SampleGalvorioIV";
            var localKey = Environment.GetEnvironmentVariable("LocalAESKeyString") ?? "SampleLocalKey16";

            var stateFile = args.Length > 2 ? args[2] : null;
            using (var servers = new StubServers(dataFile, key, iv, stateFile))
            {
                servers.Start(HttpPort, HttpsPort, StunPort);
                var settings = servers.Settings();
                settings["LocalAESKeyString"] = localKey;
                settings["STUB_DATA"] = Path.GetFullPath(dataFile);
                var exports = string.Join("\n", settings.Select(kv => "export " + kv.Key + "='" + kv.Value.Trim() + "'")) + "\n";
                Console.WriteLine("Servers on " + servers.HttpUrl + ", " + servers.HttpsUrl + ", STUN udp " + servers.StunPort + ". Settings:");
                Console.Write(exports);
                if (args.Length > 1)
                {
                    File.WriteAllText(args[1], exports);
                }
                Console.WriteLine("Serving; Ctrl+C stops.");
                servers.WaitForShutdown();
            }
        }
    }
}
