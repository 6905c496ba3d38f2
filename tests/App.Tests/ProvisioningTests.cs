using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace App.Tests
{
    /// <summary>First run (J0-J8): a new user provisions the app on the device, against the server stand-ins.</summary>
    public class ProvisioningTests
    {
        /// <summary>The devices linked to the account's first fixed line, as the DMS stand-in holds them.</summary>
        static string[] Linked(Phone phone, string user)
        {
            // Held while reading, as every other reader of Dms in these tests does.
            lock (phone.Servers.Dms)
            {
                return phone.Servers.Dms.FindUser(user).Lines[0].Devices.Select(d => d.Msisdn).ToArray();
            }
        }

        /// <summary>Anna (one fixed line with a free slot) up to the terms screen.</summary>
        static string ToTerms(Phone phone)
        {
            phone.Boot();
            phone.Number("anna");
            phone.Do("tap buttonConfirm");
            return phone.Do("type ProvisioningConfirmSMSEditView " + Phone.SmsCode(phone.Servers), "tap ProvisioningConfirmButton", "screen");
        }

        [Fact]
        public void J0_LaunchOpensTheSignInPage()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                var screen = phone.Screen();
                Assert.Contains("activity: OAuthWebviewActivity", screen);
                Assert.Contains("url: " + phone.Servers.HttpsUrl + "/comserver/oauth2.0/authorize?lang=en", screen);
                Assert.Contains("submit \"Sign in\"", screen);
            }
        }

        [Fact]
        public void J1_SignInOpensTheMobileNumberScreen()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                // A wrong password keeps the web view and shows an error page; the next sign-in on
                // the same page then succeeds.
                var screen = phone.SignIn("anna", "wrong");
                Assert.Contains("activity: OAuthWebviewActivity", screen);
                Assert.Contains("page: Unknown user or wrong password", screen);
                screen = phone.SignIn("anna", "anna-pass");
                Assert.Contains("activity: ProvisioningMobileNumberLoginActivity", screen);
                // Next stays disabled until a valid mobile number is typed.
                Assert.Contains("buttonNext Button \"Next\" enabled=false", screen);
            }
        }

        [Fact]
        public void SignInError_ATokenNotSignedByTheSignInServerShowsAnError()
        {
            using (var phone = new Phone())
            {
                // Settings are read only at Boot, so this fresh random key replaces the sign-in
                // server's one. The token the server then signs fails the app's check.
                phone.Settings["OAuthPublicKey"] = RSA.Create(2048).ExportSubjectPublicKeyInfoPem();
                phone.Boot();
                var screen = phone.SignIn("anna", "anna-pass");
                Assert.Contains("activity: OAuthWebviewActivity", screen);
                Assert.Contains("dialog:\npopupHeaderTextView TextView \"Error\"", screen);
                Assert.Contains("okButton Button \"Close\"", screen);
            }
        }

        [Fact]
        public void J2_LegacySignOnScreens()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                // The user first signs in through the OAuth page; the legacy screens are then
                // opened directly by name.
                phone.SignIn("bart", "bart-pass");
                phone.Do("start ProvisioningSSOLoginActivity", "type ProvisioningSSOLoginUsernameEditText bart",
                    "type ProvisioningSSOLoginPasswordEditText wrong", "type ProvisioningSSOLoginMobileNumberEditText 0470123456");
                // A wrong password must produce the failed-login dialog before the right one is
                // tried.
                var screen = phone.Do("tap ProvisioningSSOLogin_LoginButton", "screen");
                Assert.Contains("popupHeaderTextView TextView \"Login failed\"", screen);
                phone.Do("tap okButton", "type ProvisioningSSOLoginPasswordEditText bart-pass", "type ProvisioningSSOLoginMobileNumberEditText 0470123456");
                screen = phone.Do("tap ProvisioningSSOLogin_LoginButton", "screen");
                Assert.Contains("activity: ProvisioningSSOLoginActivity", screen);
                // The right password and number lead to the mobile number confirm dialog, which
                // shows the number grouped as 0470 12 34 56.
                Assert.Contains("popupHeaderTextView TextView \"Is 0470 12 34 56 your mobile number?\"", screen);

                // The device login ends on the landline chooser, as this user's account lists more
                // than one line (see J4).
                screen = phone.Do("start DeviceLoginActivity", "type DeviceLoginPasswordEditText bart-pass", "tap DeviceLoginLoginButton", "screen");
                Assert.Contains("activity: ProvisioningChooseLandLineActivity", screen);
            }
        }

        [Fact]
        public void J3_MobileNumberInvalidThenConfirmed()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                phone.SignIn("anna", "anna-pass");
                // The number shows grouped even though it is refused: the field carries an error
                // and Next stays disabled.
                var screen = phone.Do("type editTextPhoneNumber 0421234567", "key ENTER", "screen");
                Assert.Contains("editTextPhoneNumber CustomEditText \"0421 23 45 67\" error=\"This field is required.\"", screen);
                Assert.Contains("buttonNext Button \"Next\" enabled=false", screen);
                screen = phone.Do("type editTextPhoneNumber 0470123456", "tap buttonNext", "screen");
                Assert.Contains("popupHeaderTextView TextView \"Is 0470 12 34 56 your mobile number?\"", screen);
                // With one fixed line the app skips the chooser and confirms that line directly.
                screen = phone.Do("tap okButton", "screen");
                Assert.Contains("activity: ProvisioningLinkingConfirmedActivity", screen);
                Assert.Contains("confirmationNumberLabel TextView \"022000001\"", screen);
            }
        }

        [Fact]
        public void J4_ChooseLandline()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                var screen = phone.Number("bart");
                Assert.Contains("activity: ProvisioningChooseLandLineActivity", screen);
                // Rows count from 0, so row 1 is this account's second line.
                Assert.Contains("row 1: 092000002 | 1 app(s) can still be linked", screen);
                screen = phone.Do("row 1", "tap buttonSelect", "screen");
                Assert.Contains("activity: ProvisioningLinkingConfirmedActivity", screen);
                Assert.Contains("confirmationNumberLabel TextView \"092000002\"", screen);
            }
        }

        [Fact]
        public void J4_LineScreensOpenedBeforeTheLinesAreFetchedShowThemOnceFetched()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                phone.SignIn("anna", "anna-pass");
                // Opened directly, before the mobile number, both screens have no fixed line to show yet.
                phone.Do("start UnlinkAppManagementActivity", "start ProvisioningChooseLandLineActivity");
                // Back from the background, the landline screen fetches the lines, and selects the only one.
                var screen = phone.Until("row 0:", "background", "foreground");
                // The only fixed line appears as row 0, with its free slot.
                Assert.Contains("row 0: 022000001 | 1 app(s) can still be linked", screen);
                screen = phone.Do("back", "screen");
                Assert.Contains("activity: UnlinkAppManagementActivity", screen);
                // After going back, the unlink screen has fetched the lines too and lists the
                // device already linked.
                Assert.Contains("row 0: Samsung SM-T580 | +32470000001", screen);
                // Log holds all output read so far, so a crash note from any earlier step fails
                // the test.
                Assert.DoesNotContain("crash:", phone.Log.ToString());
            }
        }

        [Fact]
        public void J5_LinkingConfirmedSendsTheSmsCode()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                phone.Number("anna");
                var screen = phone.Do("tap buttonConfirm", "screen");
                Assert.Contains("activity: ProvisioningConfirmSmsActivity", screen);
                Assert.Contains("\"Enter the code we sent by SMS to 0470 12 34 56.\"", screen);
                // Single proves exactly one SMS was sent. It goes to the typed number in
                // international form: 0470123456 drops its 0 and gains +32, giving +32470123456.
                Assert.StartsWith("+32470123456 ", phone.Servers.Dms.Sms.Single());
            }
        }

        [Fact]
        public void J5_LinkingNotPossibleOnAFullLine()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                // This account's line has no free slot, so the flow ends on the not-possible
                // screen instead of the SMS step.
                var screen = phone.Number("carla");
                Assert.Contains("activity: ProvisioningLinkingNotPossibleActivity", screen);
                screen = phone.Do("tap provisioning_linking_not_possible_unlink", "screen");
                Assert.Contains("activity: UnlinkAppManagementActivity", screen);
                Assert.Contains("row 0: Motorola Moto G | +32470000033", screen);
            }
        }

        [Fact]
        public void J5_LinkingUnsuccessfulWithoutALine()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                // This account has no fixed line at all.
                var screen = phone.Number("dirk");
                Assert.Contains("activity: ProvisioningLinkingUnsuccessfulActivity", screen);
                // The help tap prints an opened: note for the link rather than a screen.
                Assert.Contains("opened: http://help.example/help", phone.Do("tap buttonHelp"));
                Assert.Contains("activity: OAuthWebviewActivity", phone.Do("tap linkingUnsuccessfullButtonCancel", "screen"));
            }
        }

        [Fact]
        public void J6_WrongSmsCodeThenTheRightOneLinksTheDevice()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                phone.Number("anna");
                phone.Do("tap buttonConfirm");
                var screen = phone.Do("type ProvisioningConfirmSMSEditView 1111", "tap ProvisioningConfirmButton", "screen");
                Assert.Contains("popupHeaderTextView TextView \"Verification failed\"", screen);
                screen = phone.Do("tap okButton", "screen");
                Assert.Contains("ProvisioningConfirmSMSErrorImageView ImageView src=error", screen);
                // A refused code must not link the device.
                Assert.DoesNotContain("+32470123456", Linked(phone, "anna"));

                screen = phone.Do("type ProvisioningConfirmSMSEditView " + Phone.SmsCode(phone.Servers), "tap ProvisioningConfirmButton", "screen");
                Assert.Contains("activity: ProvisioningTermsAndConditionsActivity", screen);
                Assert.Contains("+32470123456", Linked(phone, "anna"));
                // Linking stores the IMS credentials in the preferences file under the data
                // folder; the patterns only require non-empty values.
                var preferences = File.ReadAllText(Path.Combine(phone.DataDir, "data", "shared_prefs", "Talbetor.json"));
                Assert.Matches("\"imsAccount\": \"[^\"]+\"", preferences);
                Assert.Matches("\"imsPassword\": \"[^\"]+\"", preferences);
            }
        }

        [Fact]
        public void ThreeWrongSmsCodesSendTheUserBackToSignIn()
        {
            using (var phone = new Phone())
            {
                phone.Boot();
                phone.Number("anna");
                phone.Do("tap buttonConfirm");
                // Two wrong codes, each dismissed with okButton; the third, below, reaches the
                // limit.
                foreach (var code in new[] { "1111", "2222" })
                {
                    phone.Do("type ProvisioningConfirmSMSEditView " + code, "tap ProvisioningConfirmButton", "tap okButton");
                }
                var screen = phone.Do("type ProvisioningConfirmSMSEditView 3333", "tap ProvisioningConfirmButton", "screen");
                Assert.Contains("popupTextView TextView \"Too many wrong codes. Please try again later.\"", screen);
                // Closing the limit dialog goes back to sign-in rather than to the SMS screen.
                Assert.Contains("activity: OAuthWebviewActivity", phone.Do("tap okButton", "screen"));
            }
        }

        [Fact]
        public void J7_TermsAgreed()
        {
            using (var phone = new Phone())
            {
                var screen = ToTerms(phone);
                // The terms text carries its version number.
                Assert.Contains("termsAndConditionsText TextView \"Terms and conditions (version 3).", screen);
                // Back does not skip the answer the terms ask for.
                Assert.Contains("activity: ProvisioningTermsAndConditionsActivity", phone.Do("back", "screen"));
                screen = phone.Do("tap buttonTermsAgree", "screen");
                Assert.Contains("activity: ProvisioningRegistrationCompleteActivity", screen);
            }
        }

        [Fact]
        public void J7_TermsDisagreedUnlinksAndSignsOut()
        {
            using (var phone = new Phone())
            {
                ToTerms(phone);
                var screen = phone.Do("tap buttonTermsDisagree", "screen");
                Assert.Contains("activity: OAuthWebviewActivity", screen);
                // Disagreeing undoes the link made by the SMS step, not only the sign-in.
                Assert.DoesNotContain("+32470123456", Linked(phone, "anna"));
            }
        }

        [Fact]
        public void J8_BeginOpensTheMainScreenAlsoAfterARestart()
        {
            using (var phone = new Phone())
            {
                ToTerms(phone);
                // Registration complete is passed through on the way to the main screen.
                var screen = phone.Do("tap buttonTermsAgree", "tap provisioning_begin_using_the_app_button", "screen");
                Assert.Contains("activity: MainActivity", screen);
                Assert.Contains("tab 3", screen);
                Assert.DoesNotContain("crash:", phone.Log.ToString());
                // The restart logs the SDK in with the stored IMS credentials: a measured quality shows only when logged in.
                phone.Boot();
                // With no commands, Until first runs just screen, then checks every half second,
                // up to 40 more times.
                screen = phone.Until("quality_text TextView \"Wi-Fi quality: good\"");
                Assert.Contains("activity: MainActivity", screen);
                Assert.Contains("quality_text TextView \"Wi-Fi quality: good\"", screen);
            }
        }
    }
}
