using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Xunit;

namespace App.Tests
{
    public sealed partial class Phone
    {
        /// <summary>
        /// Null until Provision finishes; holds the path of the saved data folder and doubles as
        /// the run-once flag checked under the lock.
        /// </summary>
        static string provisionedData;
        static JsonNode provisionedDevices;

        /// <summary>
        /// A phone whose app is provisioned (anna, mobile 0470 12 34 56, her one fixed line 022000001), not yet booted.
        /// The first call runs the provisioning through the device; each call gives a copy of the app's data folder it
        /// left and of the devices the servers then had linked to the line.
        /// </summary>
        public static Phone Provisioned(Action<JsonNode> edit = null)
        {
            // Callers arriving together wait here, so Provision runs only once per test process.
            lock (typeof(Phone))
            {
                if (provisionedData == null)
                {
                    Provision();
                }
            }
            var phone = new Phone(data =>
            {
                // Set before the caller's edit runs, so an edit can still change or drop these
                // devices.
                data["accounts"][0]["lines"][0]["devices"] = provisionedDevices.DeepClone();
                edit?.Invoke(data);
            });
            // The target is the folder ANDROID_DATA_DIR points to; Copy creates it, as the
            // constructor does not.
            Copy(provisionedData, Path.Combine(phone.DataDir, "data"));
            return phone;
        }

        static void Provision()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                phone.Number("anna");
                phone.Do("tap buttonConfirm");
                phone.Do("type ProvisioningConfirmSMSEditView " + SmsCode(phone.Servers), "tap ProvisioningConfirmButton", "tap buttonTermsAgree");
                Assert.Contains("activity: MainActivity", phone.Do("tap provisioning_begin_using_the_app_button", "screen"));
                // The app is ended first, so the folder copied below is the one it left on exit.
                phone.Quit();
                lock (phone.Servers.Dms)
                {
                    // Fields as well as properties are written, with camel-case names.
                    var options = new JsonSerializerOptions { IncludeFields = true, PropertyNamingPolicy = JsonNamingPolicy.CamelCase };
                    provisionedDevices = JsonSerializer.SerializeToNode(phone.Servers.Dms.FindUser("anna").Lines[0].Devices, options);
                }
                var copy = Path.Combine(Path.GetTempPath(), "app-tests-provisioned-" + Guid.NewGuid().ToString("N"));
                Copy(Path.Combine(phone.DataDir, "data"), copy);
                provisionedData = copy;
                // The copy outlives this phone, whose Dispose deletes its own folder; it is
                // removed only when the test process exits.
                AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(copy, true);
            }
        }

        static void Copy(string from, string to)
        {
            foreach (var dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(dir.Replace(from, to));
            }
            // Created even when the source has no subfolders, so an empty or flat folder still
            // copies.
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                File.Copy(file, file.Replace(from, to));
            }
        }
    }
}
