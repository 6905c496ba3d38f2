/*
 * Base class whose constructor gives each test a fresh temporary HOME and registers the services
 * again in the shared IoC.Current, replacing the previous test's registrations. Configuration goes
 * through Fake.Store, backed by the Config dictionary. The Sdk, Http, Navigator and Talbetor fakes
 * are kept in fields so tests can script On handlers and inspect Calls, Args and Props.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lib.Common;
using Lib.Common.Calling;
using Lib.Common.Contracts;
using Lib.Common.DMS;
using Lib.Common.Provisioning;
using Lib.Common.Settings;

namespace Common.Tests
{
    /// <summary>
    /// Fills IoC.Current as the app's Bootstrap does: Common's own DMSService, SpecialNumberManager
    /// and DatabaseManager (in a fresh data folder), with fakes for the platform side and for the
    /// DMS HTTP calls.
    /// </summary>
    public abstract class Services
    {
        protected readonly Dictionary<string, object> Config = new Dictionary<string, object>();
        protected readonly Fake Sdk, Http, Navigator, Talbetor;

        protected Services()
        {
            var home = Path.Combine(Path.GetTempPath(), "common-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);

            var ioc = IoC.Current;
            ioc.Register<IConfigurationManager>(Fake.Store<IConfigurationManager>(Config));
            ioc.Register(Fake.Of<IGalvorioSDK>(out Sdk));
            ioc.Register(Fake.Of<IDMSHTTPService>(out Http));
            ioc.Register(Fake.Of<INavigator>(out Navigator));
            ioc.Register(Fake.Of<ITalbetorService>(out Talbetor));
            ioc.Register(Fake.Of<ITranslationService>(out var translator));
            // Translation returns the key itself, so assertions compare against keys rather than
            // localized text.
            translator.On["GetString"] = a => a[0];
            ioc.Register(Fake.Of<ISettingsManager>(out _));
            ioc.Register(Fake.Of<ITMSLoginService>(out _));
            ioc.Register(Fake.Of<IDeviceManager>(out _));
            ioc.Register(Fake.Of<IStunCheckerService>(out _));
            ioc.Register(Fake.Of<IAudioQoSService>(out _));
            ioc.Register(Fake.Of<ISensorService>(out _));
            ioc.Register(Fake.Of<IConnectionManager>(out _));
            ioc.Register<IDatabaseManager, DatabaseManager>(new DatabaseManager());
            ioc.Register<IDMSService, DMSService>();
            ioc.Register<ISpecialNumberManager, SpecialNumberManager>();
        }

        /// <summary>
        /// Opening of a successful acknowledgement JSON, left unclosed. Tests append fields and the
        /// closing braces; for example, Success + "}}" is the minimal reply.
        /// </summary>
        protected const string Success = "{\"Acknowledgement\":{\"Result\":\"SUCCESS\"";
    }
}
