using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Lib.Common;
using Lib.Common.Contracts;
using Lib.Common.Login;
using Lib.Common.Provisioning;
using Lib.Common.Settings;
using Stubs.Servers;
using Xunit;

// The tests share the servers, IoC.Current and the settings, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Servers.Tests
{
    /// <summary>
    /// The server stand-ins started once in-process on free ports, the settings pointed at them, and
    /// Common's DMS client registered as the app registers it.
    /// </summary>
    public static class Stand
    {
        public static readonly StubServers Servers;
        public static readonly TestTalbetor Talbetor;

        static Stand()
        {
            Servers = new StubServers(Path.Combine(AppContext.BaseDirectory, "data.json"), "TestGalvorioAesKey-32-bytes-0000", "TestGalvorioIV16");
            Servers.Start(0, 0, 0);
            foreach (var setting in Servers.Settings())
            {
                var field = typeof(Constants).GetField(setting.Key);
                field.SetValue(null, field.FieldType == typeof(int) ? (object)int.Parse(setting.Value) : setting.Value);
            }
            Constants.LocalAESKeyString = "TestLocalKey0016";

            IoC.Current.Register<IConfigurationManager>(new Store());
            Talbetor = new TestTalbetor { PrivatePassphrasePart = "0123456789ABCDEF", PrivateIV = "fedcba9876543210" };
            IoC.Current.Register<ITalbetorService>(Talbetor);
            IoC.Current.Register<IDMSHTTPService, DMSHTTPService>();
            IoC.Current.Register<IGalvorioSDK, MockGalvorioSDK>();
        }

        /// <summary>Starts an asynchronous call and waits for its callback.</summary>
        public static T Wait<T>(Action<Action<T>> call)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            call(result => done.TrySetResult(result));
            Assert.True(done.Task.Wait(30000), "no reply");
            return done.Task.Result;
        }

        public static string SsoSession(string user, string password)
        {
            return Wait<SSOLoginResponse>(cb => new SSOLoginService().Login(user, password, cb)).SessionID;
        }

        /// <summary>A DMS service for a signed-in session.</summary>
        public static DMSService Dms(string sessionId)
        {
            Talbetor.SessionId = sessionId;
            return new DMSService();
        }
    }

    public class Store : IConfigurationManager
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public string GetString(string key) { lock (values) return values.TryGetValue(key, out var v) ? (string)v : null; }
        public void SetString(string key, string value) { lock (values) values[key] = value; }
        public bool GetBool(string key) { lock (values) return values.TryGetValue(key, out var v) && (bool)v; }
        public void SetBool(string key, bool value) { lock (values) values[key] = value; }
    }

    public class TestTalbetor : TalbetorService
    {
        public override string AppVersion => "2.3.1";
        public override string Brand => "Samsung";
        public override string Model => "SM-G930F";
        public override string OsVersion => "Android 8.0.0";
        protected override string GetDeviceLanguage() => "nl";
    }
}
