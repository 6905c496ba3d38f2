/*
 * Prepares the process for the Droid tests. A module initializer sets the environment variables
 * the stubs and services read before any test runs. Boot registers the Android services in
 * IoC.Current once and then initializes the SDK. Next gives tests a bounded wait on their callback
 * queues.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using Android.Content;
using Lib.Common;
using Lib.Common.Contracts;
using Lib.Droid;
using Lib.Droid.Managers;
using Lib.Droid.Permissions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Droid.Tests
{
    /// <summary>
    /// The phone and the SDK stand-ins read droid-data.json; Droid's services are registered as Bootstrap does.
    /// </summary>
    static class Setup
    {
        static bool booted;

        /// <summary>
        /// ModuleInitializer runs when the test assembly loads, before any test class constructor,
        /// so STUB_DATA and the data folders are set from the start.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            var dir = Path.Combine(Path.GetTempPath(), "droid-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("STUB_DATA", Path.Combine(AppContext.BaseDirectory, "droid-data.json"));
            Environment.SetEnvironmentVariable("ANDROID_DATA_DIR", dir);
            Environment.SetEnvironmentVariable("HOME", dir);
        }

        internal static void Boot()
        {
            // The lock and the booted flag make registration happen once per process even when
            // several test classes call Boot. Later calls return without touching the container.
            lock (typeof(Setup))
            {
                if (booted)
                {
                    return;
                }
                booted = true;
                IoC.Current.Register<Context>(Android.App.Application.Context);
                IoC.Current.Register<IConfigurationManager, AndroidConfigurationManager>();
                IoC.Current.Register<ITalbetorService, AndroidTalbetorService>();
                IoC.Current.Register<IGalvorioSDK, AndroidGalvorioSDK>();
                IoC.Current.Register<ITranslationService>(new NoTexts());
                IoC.Current.Register<ISnackbarHelper>(new NoSnackbar());
                IoC.Current.Register<IPermissionManager, PermissionManager>();
                IoC.Current.Register<IDatabaseManager, DatabaseManager>();
                IoC.Current.Register<IContactsProvider, AndroidContactsProvider>();
                // InitSDK is called last, once the container holds every registration above.
                IoC.Current.Resolve<IGalvorioSDK>().InitSDK();
            }
        }

        /// <summary>The next value a callback posted, failing after 5 s.</summary>
        internal static T Next<T>(BlockingCollection<T> posted)
        {
            // TryTake returns false on timeout. The assertion turns that into a failing test
            // instead of a default value.
            Assert.True(posted.TryTake(out var value, 5000), "no callback within 5 s");
            return value;
        }
    }

    class NoTexts : ITranslationService
    {
        /// <summary>
        /// Returns the key unchanged and ignores values.
        /// </summary>
        public string GetString(string key, params string[] values) => key;
    }

    class NoSnackbar : ISnackbarHelper
    {
        public void ShowSnackbar(Android.Views.View view, string message, Action<Android.Views.View> action) { }
        public void HideSnackbar() { }
    }
}
