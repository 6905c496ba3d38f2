/*
 * Covers two settings paths with in-memory overrides. The IMS password setter is expected to keep
 * something other than the plain text in Config while the getter still returns the plain value.
 * The terms manager is expected to download terms only when the version the SDK reports changes,
 * and to record that version on acceptance.
 */
using System.Collections.Generic;
using Lib.Common;
using Lib.Common.Helpers;
using Lib.Common.Settings;
using Xunit;

namespace Common.Tests
{
    public class SettingsTests : Services
    {
        /// <summary>
        /// Pins device details and the language to fixed values.
        /// </summary>
        private class TestTalbetorService : TalbetorService
        {
            public override string AppVersion { get { return "1.0"; } }
            public override string Brand { get { return "brand"; } }
            public override string Model { get { return "model"; } }
            public override string OsVersion { get { return "10"; } }
            protected override string GetDeviceLanguage() { return "nl"; }
        }

        /// <summary>
        /// Keeps terms per language in Disk instead of files. Reading a language that was never
        /// written throws KeyNotFoundException from the dictionary indexer.
        /// </summary>
        private class TestTermsManager : TermsManager
        {
            public readonly Dictionary<string, string> Disk = new Dictionary<string, string>();
            protected override string ReadTermsFromDisk(string language) { return Disk[language]; }
            protected override bool WriteTermsToDisk(string terms, string language) { Disk[language] = terms; return true; }
        }

        [Fact]
        public void ImsPasswordFromDmsIsDecryptedAndStoredEncryptedWithLocalKey()
        {
            // These constants are static, so the values stay set for later tests in the same run.
            Constants.GalvorioAESIVString = "0123456789abcdef";
            Constants.GalvorioAESKeyString = "0123456789abcdef0123456789abcdef";
            Constants.LocalAESKeyString = "fedcba9876543210";
            var talbetor = new TestTalbetorService { PrivateIV = "ABCDEF0123456789", PrivatePassphrasePart = "0123456789ABCDEF" };

            // Round-trips through the DMS helpers first, so the setter receives the plain password
            // as it would after decrypting a DMS reply.
            talbetor.ImsPassword = DMSHelper.DecryptString(DMSHelper.EncryptString("ims-secret"));

            Assert.NotEqual("ims-secret", Config["imsPassword"]);
            Assert.Equal("ims-secret", talbetor.ImsPassword);

            // A value of several blocks comes back whole.
            var longPassword = new string('p', 200);
            talbetor.ImsPassword = DMSHelper.DecryptString(DMSHelper.EncryptString(longPassword));
            Assert.Equal(longPassword, talbetor.ImsPassword);
        }

        [Fact]
        public void TermsAreFetchedOnlyWhenSdkVersionDiffersAndAcceptingRecordsIt()
        {
            Talbetor.Props["Language"] = "nl";
            var sdkVersion = "3";
            Sdk.On["GetTermsAndConditionsVersion"] = a => sdkVersion;
            // The lambda reads sdkVersion on each call, so changing it later changes both the
            // reply body and the version the SDK reports.
            Http.On["GetTCFile"] = a => Fake.Reply("Terms " + sdkVersion)(a);
            var terms = new TestTermsManager();

            terms.CheckUpdatedTermsAndConditions(false, null);
            terms.CheckUpdatedTermsAndConditions(false, null);
            // The second check, with the version unchanged, must not fetch again. Assert.Single
            // requires exactly one GetTCFile in the recorded calls.
            Assert.Single(Http.Calls, "GetTCFile");
            Assert.Equal("Terms 3", terms.GetTermsAndConditions());

            terms.AcceptTermsAndConditions();
            Assert.Equal("3", Talbetor.Props["TCVersion"]);

            sdkVersion = "4";
            terms.CheckUpdatedTermsAndConditions(false, null);
            Assert.Equal("Terms 4", terms.GetTermsAndConditions());
        }
    }
}
