/*
 * Tests device management, menu screens and background checks, each on its own Phone that is
 * disposed by using. Unlike the calling tests, nothing carries over between tests. Most tests
 * start from Started, which provisions and boots the app with an optional edit of its data and
 * waits until the link is rated. The link-when-not-possible test builds an unprovisioned Phone
 * instead. Tests change conditions in three ways: editing the run's data file with Data, changing
 * the DMS state directly under a lock on Servers.Dms, or changing Phone.Settings. They then boot
 * again or send the app to the background and foreground, and check what the screen shows.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Xunit;

namespace App.Tests
{
    /// <summary>Device management, menu screens and background jobs (J9, J21-J27) on a provisioned app.</summary>
    public class ManagementTests
    {
        /// <summary>
        /// The dmConfig key that holds the terms and conditions version, set by the updated-terms
        /// test.
        /// </summary>
        const string TcVersion = "./GalvorioExt/OpenApi/CustomerService/TcVersion";

        /// <summary>Boots anna's provisioned app and answers the microphone prompt of the keypad; back once the keypad
        /// shows the Wi-Fi quality, which needs the SDK's login.</summary>
        static Phone Started(bool microphone = false, System.Action<JsonNode> edit = null)
        {
            // A null edit leaves the provisioned data unchanged.
            var phone = Phone.Provisioned(edit);
            phone.Boot();
            // The microphone prompt is answered while waiting, with allow or deny as asked; tests
            // that expect a rationale or a reboot prompt depend on that choice.
            phone.Until("\"Wi-Fi quality: good\"", microphone ? "allow" : "deny");
            return phone;
        }

        /// <summary>Changes the run's data file, which the SDK stand-in reads at each question.</summary>
        static void Data(Phone phone, System.Action<JsonNode> edit)
        {
            // Reads, edits and writes back the whole file. Each edited path must exist up to its
            // last key, because indexing a missing JsonObject key yields null and the next index
            // throws.
            var data = JsonNode.Parse(File.ReadAllText(phone.DataFile));
            edit(data);
            File.WriteAllText(phone.DataFile, data.ToJsonString());
        }

        static string[] Linked(Phone phone, string user)
        {
            // The lock keeps the device list from changing while it is read. Only the user's first
            // line is looked at, and names come back in the DMS's own form.
            lock (phone.Servers.Dms)
            {
                return phone.Servers.Dms.FindUser(user).Lines[0].Devices.Select(d => d.Name).ToArray();
            }
        }

        /// <summary>Dials 022000002 on the keypad, up to the dialog that ends the call.</summary>
        static string Call(Phone phone)
        {
            // Digits are sent as key events one at a time, then the call is placed and the test
            // waits for the dialog that ends it.
            foreach (var digit in "022000002")
            {
                phone.Do("key " + digit);
            }
            return phone.Until("popupTextView", "tap call_btn");
        }

        [Fact]
        public void J9_UnlinkFromTheSettingsAccountRow()
        {
            // Anna has a second fixed line, with no app on it.
            var line = "{\"phoneNumberId\":\"092000001\",\"allowed\":2,\"imsAccount\":\"+3292000001\",\"imsPassword\":\"ims-anna-2\"}";
            // A second fixed line is added to the first account before boot, so the line chooser
            // shows two rows.
            using (var phone = Started(false, data => data["accounts"][0]["lines"].AsArray().Add(JsonNode.Parse(line))))
            {
                // The account row asks the user to sign in again before line management.
                phone.Do("menu settingsMenu", "tap settingsAccountLayout");
                var screen = phone.SignIn("anna", "anna-pass");
                Assert.Contains("activity: ProvisioningChooseLandLineActivity", screen);
                Assert.Contains("row 1: 092000001 | 0 app(s) linked", screen);
                // A line with no app linked cannot be chosen, so Select stays disabled.
                Assert.Contains("buttonSelect Button \"Select\" enabled=false", phone.Do("row 1", "screen"));
                screen = phone.Do("row 0", "tap buttonSelect", "screen");
                Assert.Contains("activity: UnlinkAppManagementActivity", screen);
                Assert.Contains("row 0: Samsung SM-T580 | +32470000001", screen);
                Assert.Contains("row 1: Samsung SM-G930F | +32470123456", screen);
                // Unlinks the first device in the list after the confirmation dialog.
                screen = phone.Do("tap device_UnlinkButton 0", "screen");
                Assert.Contains("popupTextView TextView \"Unlink the app on Samsung SM-T580?\"", screen);
                screen = phone.Do("tap okButton", "screen");
                Assert.Contains("activity: UnlinkedAppSuccessfulActivity", screen);
                Assert.Contains("UnlinkedConfirmationText TextView \"The app on Samsung SM-T580 has been unlinked.\"", screen);
                // No hint to link follows here, because this app is still provisioned; the
                // unprovisioned flow below does show one.
                Assert.DoesNotContain("NextButtonIndication", screen);
                // The unlinked device must also be gone from the DMS, not just from the screen.
                Assert.DoesNotContain("Samsung || SM-T580", Linked(phone, "anna"));
                screen = phone.Do("tap NextButton", "screen");
                Assert.Contains("activity: UnlinkAppManagementActivity", screen);
                // After Next, the list shows the one device left.
                Assert.DoesNotContain("row 1:", screen);
                Assert.Contains("activity: ProvisioningChooseLandLineActivity", phone.Do("back", "screen"));
            }
        }

        [Fact]
        public void UnlinkOfADeviceTheDmsNoLongerHasShowsAnError()
        {
            using (var phone = Started())
            {
                phone.Do("menu settingsMenu", "tap settingsAccountLayout");
                phone.SignIn("anna", "anna-pass");
                lock (phone.Servers.Dms)
                {
                    // The device is removed from the DMS behind the app's back, so its unlink
                    // request fails and the error dialog appears over the busy screen.
                    phone.Servers.Dms.FindUser("anna").Lines[0].Devices.RemoveAll(d => d.Msisdn == "+32470000001");
                }
                var screen = phone.Do("tap device_UnlinkButton 0", "tap okButton", "screen");
                Assert.Contains("activity: BusyScreenActivity", screen);
                Assert.Contains("popupTextView TextView \"The request failed. Please try again later.\"", screen);
                // Dismissing the error returns to the device list.
                Assert.Contains("activity: UnlinkAppManagementActivity", phone.Do("tap okButton", "screen"));
            }
        }

        [Fact]
        public void J9_UnlinkWhenLinkingIsNotPossibleThenLink()
        {
            // An unprovisioned phone; the number entered belongs to a user whose line already has
            // a device linked, so linking is not possible.
            using (var phone = new Phone())
            {
                phone.Boot();
                phone.Number("carla");
                // Cancel on the confirmation must leave the DMS unchanged, which the next
                // assertion checks.
                phone.Do("tap provisioning_linking_not_possible_unlink", "tap device_UnlinkButton 0", "tap cancelButton");
                Assert.Contains("Motorola || Moto G", Linked(phone, "carla"));
                var screen = phone.Do("tap device_UnlinkButton 0", "tap okButton", "screen");
                Assert.Contains("activity: UnlinkedAppSuccessfulActivity", screen);
                Assert.Contains("NextButtonIndication TextView \"Tap Next to link this app.\"", screen);
                // Confirming removes the only device, so the line has none left and Next goes on
                // to link this app.
                Assert.Empty(Linked(phone, "carla"));
                screen = phone.Do("tap NextButton", "screen");
                Assert.Contains("activity: ProvisioningLinkingConfirmedActivity", screen);
                Assert.Contains("confirmationNumberLabel TextView \"032000003\"", screen);
            }
        }

        [Fact]
        public void J21_SettingsSwitchesAreKeptAfterARestart()
        {
            using (var phone = Started())
            {
                var screen = phone.Do("menu settingsMenu", "screen");
                Assert.Contains("displayNumberSwitch Switch \"Show my number\" checked=true", screen);
                Assert.Contains("evaluateQualitySwitch Switch \"Rate calls\" checked=true", screen);
                Assert.Contains("settingsPhoneNumberText TextView \"+32470123456\"", screen);
                // Both switches are turned off, then the app boots again on the same data.
                phone.Do("tap displayNumberSwitch", "tap evaluateQualitySwitch");
                phone.Boot();
                // The microphone prompt returns on each boot, so it is denied before the menu is
                // opened.
                screen = phone.Do("deny", "menu settingsMenu", "screen");
                Assert.Contains("displayNumberSwitch Switch \"Show my number\" checked=false", screen);
                Assert.Contains("evaluateQualitySwitch Switch \"Rate calls\" checked=false", screen);
            }
        }

        [Fact]
        public void J22_QualityControlWithWifiOnOffAndBehindACaptivePortal()
        {
            using (var phone = Started())
            {
                // The quality checks finish asynchronously, so the test waits for the network
                // status line.
                var screen = phone.Until("networkStatus TextView", "menu qualityControlMenu");
                Assert.Contains("wifiConnectionImageView ImageView src=quality_pass", screen);
                Assert.Contains("internetAccessImageView ImageView src=quality_pass", screen);
                Assert.Contains("networkQualityImageView ImageView src=quality_pass\nnetworkStatus TextView \"Good\"", screen);

                screen = phone.Do("back", "wifi off", "menu qualityControlMenu", "screen");
                Assert.Contains("wifiConnectionImageView ImageView src=quality_fail\nwifiStatus TextView \"No connection\"", screen);
                // With Wi-Fi off, the internet row is not shown at all.
                Assert.DoesNotContain("internetView", screen);

                // A portal answers the connectivity check with a page instead of 204.
                var portalCheck = phone.Settings["CaptivePortalTestUrl"];
                // The servers' HTTP root answers with a page, which the app reads as a captive
                // portal after the next boot.
                phone.Settings["CaptivePortalTestUrl"] = phone.Servers.HttpUrl + "/";
                phone.Boot();
                // The 2000 ms wait gives the connectivity check time to run before the menu opens.
                screen = phone.Until("internetConnectionStatus TextView", "deny", "wait 2000", "menu qualityControlMenu");
                Assert.Contains("internetAccessImageView ImageView src=quality_fail\ninternetConnectionStatus TextView \"This Wi-Fi network asks you to sign in first\"", screen);
                Assert.DoesNotContain("networkView", screen);

                // Without an SDK login (its IMS password refused) there is no call quality to check.
                phone.Settings["CaptivePortalTestUrl"] = portalCheck;
                // Refusing the IMS password keeps the SDK from logging in after the next boot.
                Data(phone, data => data["accounts"][0]["lines"][0]["imsPassword"] = "refused");
                phone.Boot();
                screen = phone.Until("networkStatus TextView", "deny", "menu qualityControlMenu");
                Assert.Contains("networkQualityImageView ImageView src=quality_fail\nnetworkStatus TextView \"Not logged in to the call service\"", screen);
            }
        }

        [Fact]
        public void J23_HelpAndAbout()
        {
            using (var phone = Started())
            {
                // The help row opens its link outside the app.
                Assert.Contains("opened: http://help.example/help", phone.Do("menu helpMenu", "tap helpLayout"));
                var screen = phone.Do("back", "menu aboutMenu", "screen");
                Assert.Contains("appVersionLabel TextView \"V 2.3.1\"", screen);
                screen = phone.Do("tap conditionsButton", "screen");
                Assert.Contains("activity: ProvisioningTermsAndConditionsActivity", screen);
                Assert.Contains("buttonTermsOk Button \"OK\"", screen);
                // Opened from About, the terms are read-only: an OK button and no Agree button.
                Assert.DoesNotContain("buttonTermsAgree", screen);
                Assert.Contains("opened: https://privacy.example/nl/privacy", phone.Do("tap buttonTermsOk", "tap privacyButton"));
            }
        }

        [Fact]
        public void J24_UploadLogsShowsItsResult()
        {
            using (var phone = Started())
            {
                var screen = phone.Until("popupTextView", "menu uploadFileMenu");
                Assert.Contains("popupHeaderTextView TextView \"Log upload\"\npopupTextView TextView \"Log upload succeeded\"", screen);
                // No reboot is needed, since the changed result is read at the next upload.
                Data(phone, data => data["sdk"]["logUpload"] = "failed");
                screen = phone.Until("popupTextView", "tap okButton", "menu uploadFileMenu");
                Assert.Contains("popupTextView TextView \"Log upload failed\"", screen);
            }
        }

        [Fact]
        public void J25_OptionalThenForcedUpdate()
        {
            using (var phone = Started())
            {
                // An optional update shows a dialog over the main screen; OK opens the store link.
                Data(phone, data => data["sdk"]["upgrade"]["result"] = "optional");
                phone.Boot();
                var screen = phone.Until("popupTextView");
                Assert.Contains("activity: MainActivity", screen);
                Assert.Contains("popupTextView TextView \"A new version of the app is available.\"", screen);
                Assert.Contains("opened: https://127.0.0.1/app", phone.Do("tap okButton"));

                Data(phone, data => data["sdk"]["upgrade"]["result"] = "forced");
                // A forced update takes over once the app returns from the background.
                screen = phone.Until("activity: UpdateActivity", "deny", "background", "foreground");
                Assert.Contains("activity: UpdateActivity", screen);
                Assert.Contains("opened: https://127.0.0.1/app", phone.Do("tap storeButton"));
                phone.Boot();
                // After a reboot the app still opens on the update screen.
                Assert.Contains("activity: UpdateActivity", phone.Screen());
            }
        }

        [Fact]
        public void J26_UpdatedTermsShownOnReturnToForeground()
        {
            using (var phone = Started())
            {
                // The first terms version seen after provisioning is taken as accepted (TermsAndConditionsFix); the next one is asked.
                Data(phone, data => data["sdk"]["dmConfig"][TcVersion] = "4");
                // Version 4 is taken as accepted; the 4500 ms wait lets the foreground check
                // record it.
                phone.Do("background", "foreground", "wait 4500");
                Data(phone, data => data["sdk"]["dmConfig"][TcVersion] = "5");
                var screen = phone.Do("background", "screen");
                // While in the background the screen text begins with the home screen.
                Assert.StartsWith("home", screen);
                screen = phone.Until("popupHeaderTextView", "foreground");
                Assert.Contains("popupHeaderTextView TextView \"Terms and conditions updated\"", screen);
                screen = phone.Do("tap okButton", "screen");
                Assert.Contains("activity: ProvisioningTermsAndConditionsActivity", screen);
                // Agreeing returns to the main screen.
                Assert.Contains("activity: MainActivity", phone.Do("tap buttonTermsAgree", "screen"));
                // After the user agrees, version 5 is stored as accepted, so the next return to
                // the foreground shows no dialog.
                Assert.DoesNotContain("Terms and conditions updated", phone.Do("background", "foreground", "wait 4500", "screen"));
            }
        }

        [Fact]
        public void J27_PermissionRationales()
        {
            using (var phone = Started())
            {
                // Started denied the microphone, so the keypad shows its rationale, and OK asks
                // again.
                var screen = phone.Screen();
                Assert.Contains("snackbar_text TextView \"Allow the microphone to make calls.\"", screen);
                Assert.Contains("permission: android.permission.RECORD_AUDIO", phone.Do("tap OK", "screen"));
                // The recents tab asks for the call log; denying it shows that tab's rationale,
                // and the contacts tab then does the same.
                screen = phone.Do("deny", "row viewPagerTabs 1", "deny", "screen");
                Assert.Contains("snackbar_text TextView \"Allow access to the call log to see recent calls.\"", screen);
                screen = phone.Do("row viewPagerTabs 3", "deny", "screen");
                Assert.Contains("snackbar_text TextView \"Allow access to your contacts to see them here.\"", screen);
                // 112 goes to the phone's own dialer, which needs CALL_PHONE.
                screen = phone.Do("row viewPagerTabs 0", "key 1", "key 1", "key 2", "tap call_btn", "deny", "screen");
                Assert.Contains("snackbar_text TextView \"Allow phone calls to call via mobile.\"", screen);
            }
        }

        [Fact]
        public void J27_SuspendedDeviceEndsTheCall()
        {
            using (var phone = Started(true))
            {
                lock (phone.Servers.Dms)
                {
                    // This device is removed from the DMS before calling, so the call ends in the
                    // administrative dialog and the app stays on the main screen.
                    phone.Servers.Dms.FindUser("anna").Lines[0].Devices.RemoveAll(d => d.Msisdn == "+32470123456");
                }
                var screen = Call(phone);
                Assert.Contains("activity: MainActivity", screen);
                Assert.Contains("popupTextView TextView \"Calls are not possible for administrative reasons.\"", screen);
                Assert.Contains("activity: MainActivity", phone.Do("tap okButton", "screen"));
            }
        }

        [Fact]
        public void J27_BadCredentialsSendBackToSignIn()
        {
            using (var phone = Started(true))
            {
                lock (phone.Servers.Dms)
                {
                    // Changing the IMS password in the DMS makes the app's stored credentials
                    // wrong, which the app treats as being unlinked.
                    phone.Servers.Dms.FindUser("anna").Lines[0].ImsPassword = "changed";
                }
                var screen = Call(phone);
                Assert.Contains("popupTextView TextView \"This app has been unlinked.\"", screen);
                Assert.Contains("activity: OAuthWebviewActivity", phone.Do("tap okButton", "screen"));
                phone.Boot();
                // The return to sign-in persists across a reboot.
                Assert.Contains("activity: OAuthWebviewActivity", phone.Screen());
            }
        }
    }
}
