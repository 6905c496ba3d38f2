using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Stubs.Servers;
using Xunit;

// Each test boots its own app process and servers; one at a time keeps the timings of the two cores steady.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// A phone for one test: the server stand-ins in-process on free ports, a data folder of its own, and the app
    /// booted on the device as ./start does (example/ as a process, with the settings the servers give), driven with
    /// device commands.
    /// </summary>
    public sealed partial class Phone : IDisposable
    {
        public readonly StubServers Servers;
        public readonly string DataDir;
        public readonly string DataFile;
        /// <summary>The environment the app starts with (the servers' settings, STUB_DATA, ANDROID_DATA_DIR); change before Boot.</summary>
        public readonly Dictionary<string, string> Settings;
        Process app;
        BlockingCollection<string> lines;

        /// <summary>All the device printed (screens, notes such as crash: and opened:), and what the app wrote to standard error.</summary>
        public readonly StringBuilder Log = new StringBuilder(), Errors = new StringBuilder();

        /// <summary>Starts the servers on the sample data, changed by <paramref name="edit"/> when given.</summary>
        public Phone(Action<JsonNode> edit = null)
        {
            DataDir = Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sample-data.json")));
            edit?.Invoke(data);
            DataFile = Path.Combine(DataDir, "stub-data.json");
            File.WriteAllText(DataFile, data.ToJsonString());
            Servers = new StubServers(DataFile, "SampleGalvorioAesKey-32bytes-000", "SampleGalvorioIV");
            Servers.Start(0, 0, 0);
            Settings = Servers.Settings();
            Settings["LocalAESKeyString"] = "SampleLocalKey16";
            Settings["STUB_DATA"] = DataFile;
            Settings["ANDROID_DATA_DIR"] = Path.Combine(DataDir, "data");
        }

        /// <summary>Starts the app (again: a restart keeps its data folder); gives what the launch printed.</summary>
        public string Boot()
        {
            Quit();
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                WorkingDirectory = DataDir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add("exec");
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
            foreach (var setting in Settings)
            {
                start.Environment[setting.Key] = setting.Value;
            }
            app = Process.Start(start);
            lines = new BlockingCollection<string>();
            var output = lines;
            app.OutputDataReceived += (s, e) => { if (e.Data != null) output.Add(e.Data); else output.CompleteAdding(); };
            app.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (Errors) Errors.AppendLine(e.Data); };
            app.BeginOutputReadLine();
            app.BeginErrorReadLine();
            return Read();
        }

        /// <summary>Runs one device command (screen, tap ID, type ID TEXT, ...) and gives what it printed.</summary>
        public string Do(string command)
        {
            app.StandardInput.WriteLine(command);
            // `help` prints the device's command list: it ends each command's output.
            app.StandardInput.WriteLine("help");
            return Read();
        }

        /// <summary>Runs the commands in turn and gives what the last one printed.</summary>
        public string Do(params string[] commands)
        {
            return commands.Aggregate("", (_, command) => Do(command));
        }

        public string Screen()
        {
            return Do("screen");
        }

        public string Until(string expected, params string[] commands)
        {
            return Until(Do, expected, commands);
        }

        /// <summary>Runs the commands, then looks at the screen each half second until it shows <paramref name="expected"/>
        /// (20 s at most), as the servers' and the SDK stand-in's answers come late under load; gives the last screen.</summary>
        public static string Until(Func<string[], string> run, string expected, string[] commands)
        {
            var screen = run(commands.Append("screen").ToArray());
            for (int i = 0; i < 40 && !screen.Contains(expected); i++)
            {
                screen = run(new[] { "wait 500", "screen" });
            }
            return screen;
        }

        string Read()
        {
            var text = new StringBuilder();
            while (true)
            {
                if (!lines.TryTake(out var line, 30000))
                {
                    throw new TimeoutException("the app printed no more:\n" + text + "\nits standard error:\n" + Errors);
                }
                if (line.StartsWith(AndroidStub.Device.Help.Substring(0, 12)))
                {
                    Log.Append(text);
                    return text.ToString();
                }
                text.AppendLine(line);
            }
        }

        /// <summary>The code of the last SMS the DMS stand-in sent.</summary>
        public static string SmsCode(StubServers servers)
        {
            lock (servers.Dms)
            {
                return Regex.Match(servers.Dms.Sms.Last(), @"(\d+)\D*$").Groups[1].Value;
            }
        }

        /// <summary>Signs in on the OAuth page, and gives the screen that follows.</summary>
        public string SignIn(string user, string password)
        {
            return Do("type user " + user, "type password " + password, "tap Sign in", "screen");
        }

        /// <summary>Signs in and enters the mobile number, up to the screen after the confirm dialog.</summary>
        public string Number(string user, string mobile = "0470123456")
        {
            SignIn(user, user + "-pass");
            return Do("type editTextPhoneNumber " + mobile, "tap buttonNext", "tap okButton", "screen");
        }

        void Quit()
        {
            if (app == null)
            {
                return;
            }
            try
            {
                app.StandardInput.WriteLine("quit");
            }
            catch (IOException)
            {
                // The app has ended already.
            }
            if (!app.WaitForExit(10000))
            {
                app.Kill(true);
            }
            app.Dispose();
            app = null;
        }

        public void Dispose()
        {
            Quit();
            Servers.Dispose();
            try
            {
                Directory.Delete(DataDir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
