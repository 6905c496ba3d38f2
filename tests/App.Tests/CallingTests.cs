/*
 * Builds one provisioned app in this test process and shares it across every CallingTests test
 * through IClassFixture, so each test starts from whatever the previous one left.
 * ProvisionedDevice writes an edited copy of the sample data and starts StubServers on it. It
 * exports their settings as environment variables, boots a Device from the app's assembly and
 * walks it through provisioning. Tests drive the app with text commands through Run and Until and
 * assert on the printed screen text. Where the screen does not show an effect, they read static
 * state in Sdk and AndroidStub.Phone, or the DMS reports. Because that state and the app are
 * shared, several tests put permissions, Wi-Fi, the ring delay or the call timer back in finally
 * blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using AndroidStub;
using GalvorioStub;
using Lib.Common;
using Stubs.Servers;
using Xunit;

namespace App.Tests
{
    /// <summary>
    /// One app provisioned (anna) on the device in this test process, with the server stand-ins in-process: the calling
    /// tests read the SDK stand-in's state (GalvorioStub.Sdk) and the phone's (AndroidStub.Phone), so the app runs here.
    /// </summary>
    public sealed class ProvisionedDevice : IDisposable
    {
        /// <summary>
        /// The running servers; tests read their recorded state, such as the DMS's QoS reports,
        /// while holding a lock on Servers.Dms.
        /// </summary>
        public readonly StubServers Servers;
        public readonly Device Device;
        /// <summary>
        /// A temporary folder unique to this fixture, from a GUID in "N" format; it holds the data
        /// file and the Android data directory and is removed in Dispose.
        /// </summary>
        readonly string dir;

        public ProvisionedDevice()
        {
            // Each fixture gets its own folder, so parallel or repeated runs do not share data
            // files.
            dir = Path.Combine(Path.GetTempPath(), "calling-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // sample-data.json is read from the test output directory, so it has to be copied
            // there with the build.
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sample-data.json")));
            // A contact whose number holds characters a call cannot take.
            data["device"]["contacts"].AsArray().Add(JsonNode.Parse("{\"name\":\"Pizza Roma\",\"numbers\":[{\"number\":\"02/512.34.56\",\"type\":3}]}"));
            // The edited copy goes to the temporary folder, leaving the shared sample file
            // unchanged; the same path is given to StubServers and to STUB_DATA, so the servers
            // and the app read the same data.
            string file = Path.Combine(dir, "stub-data.json");
            File.WriteAllText(file, data.ToJsonString());
            Servers = new StubServers(file, "SampleGalvorioAesKey-32bytes-000", "SampleGalvorioIV");
            Servers.Start(0, 0, 0);
            // The server settings must be in the environment before the Device is created and
            // booted, or the app would not see them.
            foreach (var setting in Servers.Settings())
            {
                Environment.SetEnvironmentVariable(setting.Key, setting.Value);
            }
            Environment.SetEnvironmentVariable("LocalAESKeyString", "SampleLocalKey16");
            Environment.SetEnvironmentVariable("STUB_DATA", file);
            Environment.SetEnvironmentVariable("ANDROID_DATA_DIR", Path.Combine(dir, "data"));
            // The app is loaded from the assembly that holds MainApplication and runs in this
            // process, which is why the tests can reach its IoC container and the static Sdk and
            // Phone state.
            Device = new Device(typeof(App.Droid.MainApplication).Assembly);
            Device.Boot();
            // Provisioning in order: sign in, enter the mobile number, confirm, type the SMS code
            // read from the servers, agree to the terms, then start using the app. Each step names
            // a marker of the screen the previous commands lead to.
            Until("editTextPhoneNumber", "type user anna", "type password anna-pass", "tap Sign in");
            Until("buttonConfirm", "type editTextPhoneNumber 0470123456", "tap buttonNext", "tap okButton");
            Until("ProvisioningConfirmSMSEditView", "tap buttonConfirm");
            // The SMS code is not fixed; it is fetched from the servers at the moment this step
            // runs.
            Until("buttonTermsAgree", "type ProvisioningConfirmSMSEditView " + Phone.SmsCode(Servers), "tap ProvisioningConfirmButton");
            Until("provisioning_begin_using_the_app_button", "tap buttonTermsAgree");
            Until("permission:", "tap provisioning_begin_using_the_app_button");
            // Answers the permission prompt that the last provisioning step waited for.
            Run("allow");
        }

        /// <summary>Runs the device commands in turn; gives what they printed.</summary>
        public string Run(params string[] commands)
        {
            // Each command's output is concatenated in order with no separator, so the assertions
            // search the joined text.
            var output = string.Concat(commands.Select(command => Device.Run(command)));
            // When CALLING_LOG names a file, each batch is appended as "> " plus the commands
            // joined by " ; ", then their output, as a transcript of the run.
            if (Environment.GetEnvironmentVariable("CALLING_LOG") != null) File.AppendAllText(Environment.GetEnvironmentVariable("CALLING_LOG"), "> " + string.Join(" ; ", commands) + "\n" + output);
            return output;
        }

        public string Until(string expected, params string[] commands)
        {
            // Passing this fixture's Run means the commands sent while waiting are logged the same
            // way.
            return Phone.Until(Run, expected, commands);
        }

        /// <summary>Back to the empty keypad: ends a call left by a failed test, closes dialogs and the rating screen.</summary>
        public void Home()
        {
            // At most five rounds, each reading the screen and taking one action, so a screen that
            // keeps coming back cannot loop forever. For example, with a call left open: round 1
            // ends the call, round 2 closes the rating screen, and round 3 finds nothing and
            // stops.
            for (int i = 0; i < 5; i++)
            {
                var screen = Run("screen");
                // The permission prompt is checked first, then dialogs (cancelButton, then
                // btn_popup_cancel, then okButton), then the call and rating screens.
                var tap = screen.Contains("permission:") ? "allow" : screen.Contains("dialog:") ? (screen.Contains("cancelButton") ? "tap cancelButton" : screen.Contains("btn_popup_cancel") ? "tap btn_popup_cancel" : "tap okButton")
                    : screen.Contains("activity: CallViewActivity") ? "tap endCallButton" : screen.Contains("activity: CallRatingActivity") ? "tap closeImageButton" : null;
                if (tap == null)
                {
                    break;
                }
                Run(tap);
            }
            // Selects the keypad tab and long-presses delete, which empties the number field, as
            // J10 relies on.
            Run("row viewPagerTabs 0", "longtap remove_btn");
        }

        /// <summary>Types the number on the keypad (tab 0 of the main screen, emptied first) and calls it.</summary>
        public string Call(string number)
        {
            Home();
            // Each character becomes a tap on its digit button, so the number must hold digits
            // only.
            Run(number.Select(digit => "tap bu_" + Digit(digit)).ToArray());
            return Run("tap call_btn", "screen");
        }

        /// <summary>
        /// Maps a digit to its button name by its offset from '0': '7' - '0' = 7 gives "seven". Any
        /// other character falls outside the array ('+' gives -5) and throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static string Digit(char digit)
        {
            return new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" }[digit - '0'];
        }

        public void Dispose()
        {
            // The app stays in this process: in the background it stops its quality checks.
            Device.Run("background");
            // The servers are disposed only after the app has been sent to the background.
            Servers.Dispose();
            try
            {
                // A folder that cannot be deleted is left behind instead of failing the run; only
                // IOException is ignored.
                Directory.Delete(dir, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>Calling (J10-J17) on a provisioned app: keypad, call screen, rating, and the call flow's error paths.</summary>
    public class CallingTests : IClassFixture<ProvisionedDevice>
    {
        /// <summary>
        /// The one shared fixture, given by xUnit to each test instance.
        /// </summary>
        readonly ProvisionedDevice phone;

        public CallingTests(ProvisionedDevice phone)
        {
            this.phone = phone;
            // xUnit builds a new CallingTests for each test, so every test starts from the empty
            // keypad.
            phone.Home();
        }

        /// <summary>Calls the number and waits until the callee answered.</summary>
        string Connected(string number)
        {
            // Returns the screen text that Until gives once the status reads "Connected".
            phone.Call(number);
            return phone.Until("statusLabel TextView \"Connected\"");
        }

        [Fact]
        public void J10_KeypadFormatsDeletesAndTakesTheLongPresses()
        {
            // The digits 0 and 4 are typed by taps and 7 and 5 by key events, so both input paths
            // feed the same formatted field.
            phone.Run("row viewPagerTabs 0", "longtap remove_btn", "tap bu_zero", "tap bu_four", "key 7", "key 5", "tap bu_one", "tap bu_two");
            Assert.Contains("callEditText TextView \"0475 12\"", phone.Run("screen"));
            Assert.Contains("callEditText TextView \"0475 1\"", phone.Run("tap remove_btn", "screen"));
            // Once the field is emptied, a long press on zero types "+".
            Assert.Contains("callEditText TextView \"+\"", phone.Run("longtap remove_btn", "longtap bu_zero", "screen"));
            // A long press on one fills in the voicemail number, shown formatted.
            Assert.Contains("callEditText TextView \"+32 470 00 01 00\"", phone.Run("longtap remove_btn", "longtap bu_one", "screen"));
            // The voicemail number also replaces digits typed before.
            Assert.Contains("callEditText TextView \"+32 470 00 01 00\"", phone.Run("longtap remove_btn", "tap bu_four", "longtap bu_one", "screen"));
            // A tel: VIEW intent fills the keypad, turning the international form into the
            // national format shown.
            Assert.Contains("callEditText TextView \"0475 12 34 56\"", phone.Run("start android.intent.action.VIEW tel:+32475123456", "screen"));
        }

        [Fact]
        public void J10_EmptyCallRecallsTheLastNumber()
        {
            // After a call that connected, was ended and had its rating closed, calling with an
            // empty field fills in that last number.
            Connected("022123456");
            phone.Run("tap endCallButton", "tap closeImageButton");
            Assert.Contains("callEditText TextView \"02 212 34 56\"", phone.Run("longtap remove_btn", "tap call_btn", "screen"));
        }

        [Fact]
        public void J10_SpecialNumberRedirectsToThePhonesDialer()
        {
            // The revoke is static and is not undone here, so later tests that need CALL_PHONE
            // grant it themselves.
            AndroidStub.Phone.Revoke("android.permission.CALL_PHONE");
            Assert.Contains("permission: android.permission.CALL_PHONE", phone.Call("112"));
            // Allowing the prompt hands 112 to the phone's own dialer through a tel: link.
            Assert.Contains("opened: tel:112", phone.Run("allow"));
        }

        [Fact]
        public void RefusedNumber_ShowsTheNoSpecialCharactersDialog()
        {
            // The row index of the contact added in the fixture is read from the list rather than
            // fixed, because its position depends on the other contacts and the letter headers.
            var contacts = phone.Run("row viewPagerTabs 3", "allow", "screen");
            var screen = phone.Run("row " + Regex.Match(contacts, @"row (\d+): Pizza Roma").Groups[1].Value, "row popup_list 0", "screen");
            Assert.Contains("popupTextView TextView \"This number contains characters that cannot be called.\"", screen);
            phone.Run("tap okButton");
        }

        [Fact]
        public void J10_WithoutMicrophoneTheCallIsRefused()
        {
            AndroidStub.Phone.Revoke("android.permission.RECORD_AUDIO");
            try
            {
                var screen = phone.Call("022123456");
                Assert.Contains("popupTextView TextView \"Allow the microphone to make calls.\"", screen);
                Assert.DoesNotContain("activity: CallViewActivity", screen);
                phone.Run("tap okButton");
            }
            finally
            {
                // Granted again in finally, so later tests in the shared app can still call after
                // a failed assertion.
                AndroidStub.Phone.Grant("android.permission.RECORD_AUDIO");
            }
        }

        [Fact]
        public void J10_QualityGateWithoutWifiOffersTheMobileCall()
        {
            phone.Run("wifi off");
            try
            {
                // Without Wi-Fi the call is not placed; a dialog offers the mobile call instead.
                var screen = phone.Call("022123456");
                Assert.Contains("popupHeaderTextView TextView \"Wi-Fi calling not possible\"", screen);
                Assert.DoesNotContain("activity: CallViewActivity", screen);
                phone.Run("tap cancelButton");
            }
            finally
            {
                // Wi-Fi is restored and the test waits for a "good" rating, so the next test does
                // not start before the link is rated.
                phone.Until("\"Wi-Fi quality: good\"", "wifi on -55");
            }
        }

        [Fact]
        public void J11_CallScreenStatusDurationMuteHoldSpeakerAndKeypad()
        {
            // Depending on timing, the first screen may show either the ringing or the connected
            // status.
            Assert.Matches("statusLabel TextView \"(Ringing...|Connected)\"", phone.Call("022123456"));
            // The 1500 ms wait lets the timer reach at least one second, which the 00:01 to 00:09
            // pattern checks.
            var screen = phone.Until("statusLabel TextView \"Connected\"", "wait 1500");
            Assert.Matches("durationText TextView \"00:0[1-9]\"", screen);
            phone.Run("tap microphoneButton");
            Assert.True(Sdk.LastCall.Muted);
            // The trailing newline makes the match exact, so "hold_active" does not pass for
            // "hold".
            Assert.Contains("holdButton ImageButton src=hold\n", screen);
            screen = phone.Run("tap holdButton", "screen");
            Assert.Contains("statusLabel TextView \"On hold\"", screen);
            Assert.Contains("holdButton ImageButton src=hold_active", screen);
            screen = phone.Run("tap holdButton", "screen");
            Assert.Contains("statusLabel TextView \"Connected\"", screen);
            Assert.Contains("holdButton ImageButton src=hold\n", screen);
            phone.Run("tap speakerButton");
            // Toggling the speaker on and then off changes the route the SDK receives from 1 to 3.
            Assert.Equal(1, Sdk.SpeakerRoute);
            phone.Run("tap speakerButton");
            Assert.Equal(3, Sdk.SpeakerRoute);
            // The tone list is cleared under the same lock that guards it, so tones from earlier
            // tests do not count and exactly "5" then "#" are expected.
            lock (Sdk.SentDtmf)
            {
                Sdk.SentDtmf.Clear();
            }
            phone.Run("tap keypadButton", "tap fiveText", "tap hashText");
            Assert.Equal(new[] { "5", "#" }, Sdk.SentDtmf);
            Assert.Contains("activity: CallRatingActivity", phone.Run("tap endCallButton", "screen"));
            phone.Run("tap closeImageButton");
            // The recents tab lists the call as an unknown number, in national format.
            Assert.Contains("row 0: Unknown number | 02 212 34 56", phone.Run("row viewPagerTabs 1", "screen"));
        }

        [Fact]
        public void J12_HandoverToMobileDialsTheHandoverNumber()
        {
            // Granted explicitly because xUnit does not order tests, and another test may have
            // revoked it.
            AndroidStub.Phone.Grant("android.permission.CALL_PHONE");
            // Enabled once the call connects; its icon follows the audio QoS results, which may advise the handover.
            Assert.Matches("mobileButton ImageButton src=mobile_hand_over(_received)?\n", Connected("022123456"));
            // Confirming the handover dialog opens a tel: link to the handover number.
            var output = phone.Run("tap mobileButton", "tap okButton");
            Assert.Contains("opened: tel:+32400000001", output);
            phone.Run("tap endCallButton", "tap closeImageButton");
        }

        [Fact]
        public void J13_RatingReachesTheQoSReport()
        {
            Connected("022123456");
            // Choosing four stars on the rating screen sends the rating with the call's QoS
            // report.
            phone.Run("tap endCallButton", "tap fourStars");
            lock (phone.Servers.Dms)
            {
                // The newest report is the last one; its destination is the dialed digits without
                // formatting.
                var report = phone.Servers.Dms.QosReports.Last();
                Assert.Equal("4", (string)report["CallRating"]);
                Assert.Equal("022123456", (string)report["Destination"]);
            }
        }

        [Fact]
        public void J14_NotificationEndsTheCall()
        {
            Connected("022123456");
            Assert.Contains("notification 1: Talbetor: Call in progress [End call]", phone.Run("notification"));
            // Uses the notification's "End call" action; the 500 ms wait gives the call screen
            // time to close.
            var screen = phone.Run("notification End call", "wait 500", "screen");
            Assert.DoesNotContain("activity: CallViewActivity", screen);
            Assert.Empty(AndroidStub.Phone.Notifications);
        }

        [Fact]
        public void J15_GsmCallRingingPutsTheCallOnHold()
        {
            Connected("022123456");
            // An incoming GSM call, sent as a PHONE_STATE broadcast, puts the call on hold.
            var screen = phone.Run("send android.intent.action.PHONE_STATE state=RINGING", "screen");
            Assert.Contains("statusLabel TextView \"On hold\"", screen);
            // The GSM state goes back to IDLE before the call ends, so later tests do not start
            // with a ringing phone.
            phone.Run("send android.intent.action.PHONE_STATE state=IDLE", "tap endCallButton", "tap closeImageButton");
        }

        [Fact]
        public void J16_HeadsetPlugSwitchesTheSpeakerIndicator()
        {
            Connected("022123456");
            // Plugging a headset (state=1) sets the speaker icon to active; unplugging (state=0)
            // sets it back, matched exactly by the trailing newline.
            Assert.Contains("speakerButton ImageButton src=speaker_active", phone.Run("send android.intent.action.HEADSET_PLUG state=1", "screen"));
            Assert.Contains("speakerButton ImageButton src=speaker\n", phone.Run("send android.intent.action.HEADSET_PLUG state=0", "screen"));
            phone.Run("tap endCallButton", "tap closeImageButton");
        }

        [Fact]
        public void J17_WifiChangesUpdateTheQualityIndicator()
        {
            phone.Run("row viewPagerTabs 0");
            var screen = phone.Run("wifi off", "screen");
            // Without Wi-Fi the quality text is empty and the colour indicator is gone.
            Assert.Contains("quality_text TextView\n", screen);
            Assert.DoesNotContain("quality_color", screen);
            // Back on Wi-Fi, the STUN check against the sites of the DM config rates the link.
            Assert.Contains("quality_text TextView \"Wi-Fi quality: good\"", phone.Until("\"Wi-Fi quality: good\"", "wifi on -55"));
        }

        [Fact]
        public void FailedCall_BusyCalleeShowsItsSipCause()
        {
            // The dialed number ends in 486, the cause code that the failure dialog shows.
            phone.Call("022999486");
            var screen = phone.Until("popupTextView");
            Assert.Contains("popupTextView TextView \"This number cannot be reached (486).\"", screen);
            phone.Run("tap okButton");
        }

        [Fact]
        public void ConnectTimeout_UnansweredCallIsAborted()
        {
            // A call the network never puts through (no ringing), and the call service's own 30 s connect timer set short.
            Sdk.RingDelay = 60000;
            // The private field inactiveCallTimer of CallService is read by reflection on the
            // service resolved from IoC. If that field is renamed or removed, GetField returns
            // null and the test throws.
            var service = IoC.Current.Resolve<ICallService>();
            var timer = (System.Timers.Timer)typeof(Lib.Common.Calling.CallService).GetField("inactiveCallTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            // A 5000 ms interval with a 60000 ms ring delay makes the timer fire first.
            timer.Interval = 5000;
            try
            {
                // The call screen opens first; the timer later closes it with the generic error
                // dialog.
                Assert.Contains("activity: CallViewActivity", phone.Call("022123456"));
                var screen = phone.Until("popupTextView");
                Assert.DoesNotContain("activity: CallViewActivity", screen);
                Assert.Contains("popupTextView TextView \"Something went wrong.\"", screen);
                phone.Run("tap okButton");
            }
            finally
            {
                // Both values are put back in finally so the shared app keeps its normal timing
                // for the other tests.
                timer.Interval = 30000;
                Sdk.RingDelay = 300;
            }
        }
    }
}
