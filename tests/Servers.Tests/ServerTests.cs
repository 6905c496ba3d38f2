using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using Lib.Common;
using Lib.Common.Calling;
using Lib.Common.DMS;
using Lib.Common.Enums;
using Lib.Common.Helpers;
using Lib.Common.Login;
using Lib.Common.Provisioning;
using Lib.Common.Settings;
using Xunit;
using static Servers.Tests.Stand;

namespace Servers.Tests
{
    /// <summary>Common's DMS, sign-in and STUN clients against the server stand-ins.</summary>
    public class ServerTests
    {
        public ServerTests()
        {
            // Starts the servers and points the settings at them before a test reads them.
            GC.KeepAlive(Stand.Servers);
        }

        [Fact]
        public void SsoSignInOpensASessionForTheUsersLines()
        {
            var reply = Wait<SSOLoginResponse>(cb => new SSOLoginService().Login("erik", "erik-pass", cb));
            Assert.Equal(SSOLoginResponseStatus.SUCCESSFUL, reply.Status);

            var lines = Wait<FixedLandLinesResponse>(Dms(reply.SessionID).FetchFixedLandLines);
            Assert.Equal(ResponseStatus.SUCCESS, lines.Status);
            Assert.Equal(new[] { 2, 0 }, lines.FixedLandLines.Select(l => l.AvailableSlots));
            Assert.Equal("Motorola Moto G", lines.FixedLandLines[1].Devices.Single().DisplayName);
        }

        [Fact]
        public void SsoRefusesAnUnknownUserAndAWrongPassword()
        {
            var unknown = Wait<SSOLoginResponse>(cb => new SSOLoginService().Login("nobody", "erik-pass", cb));
            var wrong = Wait<SSOLoginResponse>(cb => new SSOLoginService().Login("erik", "wrong", cb));
            Assert.Equal((SSOLoginResponseStatus.INCORRECT_CREDENTIALS, 1102), (unknown.Status, unknown.ErrorCode));
            Assert.Equal((SSOLoginResponseStatus.INCORRECT_CREDENTIALS, 1103), (wrong.Status, wrong.ErrorCode));
        }

        /// <summary>Signs in on the authorize page as the web view does and fetches the token from the code redirect.</summary>
        private static OAuthToken OAuthSignIn()
        {
            using (var web = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                Assert.Contains("<form", web.GetStringAsync(Constants.AuthorizeUrl + "?lang=fr").Result);
                var form = new Dictionary<string, string> { ["user"] = "erik", ["password"] = "erik-pass", ["lang"] = "fr" };
                var redirect = web.PostAsync(Constants.AuthorizeUrl, new FormUrlEncodedContent(form)).Result.Headers.Location;
                Assert.Equal(("https", new Uri(Constants.AuthorizeUrl).Host), (redirect.Scheme, redirect.Host));
                Assert.Contains("code=", redirect.Query);
                return OAuthHelper.IsValidDMAccessToken(new WebClient().DownloadString(redirect));
            }
        }

        [Fact]
        public void OAuthTokenCarriesTheSessionAsSalt()
        {
            var token = OAuthHelper.DecodeDMAccessCode(OAuthSignIn());

            var lines = Wait<FixedLandLinesResponse>(Dms(token.Salt).FetchFixedLandLines);
            Assert.Equal(ResponseStatus.SUCCESS, lines.Status);
            Assert.Equal(2, lines.FixedLandLines.Count);
        }

        [Fact]
        public void OAuthTokenSignedWithAnotherKeyIsRefused()
        {
            var token = OAuthSignIn();
            var key = Constants.OAuthPublicKey;
            Constants.OAuthPublicKey = RSA.Create(2048).ExportSubjectPublicKeyInfoPem();
            try
            {
                Assert.Null(OAuthHelper.DecodeDMAccessCode(token));
            }
            finally
            {
                Constants.OAuthPublicKey = key;
            }
        }

        [Fact]
        public void UnknownSessionGetsCredentialsError()
        {
            var lines = Wait<FixedLandLinesResponse>(Dms("expired-session").FetchFixedLandLines);
            Assert.Equal((ResponseStatus.ERROR, "ERROR_CREDENTIALS"), (lines.Status, lines.ErrorCode));
        }

        /// <summary>Asks the SMS code for the user's only line; returns the line and the code the server sent.</summary>
        private static (DMSService, FixedLandLine, string) SendSms(string user, string msisdn)
        {
            var dms = Dms(SsoSession(user, user + "-pass"));
            Talbetor.MSISDN = msisdn;
            Talbetor.DeviceId = user + "-new-phone";
            var line = Wait<FixedLandLinesResponse>(dms.FetchFixedLandLines).FixedLandLines.Single();
            Assert.Equal(ResponseStatus.SUCCESS, Wait<DMSProvisioningResponse>(cb => dms.RequestSmsCode(msisdn, line, cb)).Status);
            return (dms, line, Stand.Servers.Dms.Sms.Last(s => s.StartsWith(msisdn + " ")).Split(' ')[1]);
        }

        [Fact]
        public void LinkingWithTheSmsCodeGivesTheImsCredentials()
        {
            var (dms, line, code) = SendSms("fien", "+32470000006");

            var linked = Wait<LinkDeviceResponse>(cb => dms.LinkDevice("+32470000006", code, line, cb));
            Assert.Equal(ResponseStatus.SUCCESS, linked.Status);
            Assert.Equal("+3293000006", linked.ImsAccount);
            Assert.Equal("ims-fien", DMSHelper.DecryptString(linked.ImsPassword));
            Assert.Equal(0, Wait<FixedLandLinesResponse>(dms.FetchFixedLandLines).FixedLandLines[0].AvailableSlots);

            Talbetor.ImsAccount = linked.ImsAccount;
            Talbetor.ImsPassword = DMSHelper.DecryptString(linked.ImsPassword);
            Assert.Equal(AccountStatus.ACTIVE, Wait<DeviceStatusResponse>(dms.CheckDeviceStatus).AccountStatus);
        }

        [Fact]
        public void ThreeWrongSmsCodesUseTheCodeUp()
        {
            var (dms, line, code) = SendSms("gert", "+32470000007");

            for (int i = 0; i < 3; i++)
            {
                var wrong = Wait<LinkDeviceResponse>(cb => dms.LinkDevice("+32470000007", "wrong", line, cb));
                Assert.Equal((ResponseStatus.ERROR, "WRONG_CODE"), (wrong.Status, wrong.ErrorCode));
            }
            Assert.Equal("MAX_ATTEMPTS", Wait<LinkDeviceResponse>(cb => dms.LinkDevice("+32470000007", code, line, cb)).ErrorCode);
        }

        [Fact]
        public void LinkingALineWithNoFreeSlotGivesMaxDevices()
        {
            var (dms, line, code) = SendSms("hilde", "+32470000008");

            var result = Wait<LinkDeviceResponse>(cb => dms.LinkDevice("+32470000008", code, line, cb));
            Assert.Equal((ResponseStatus.ERROR, "MAX_DEVICES"), (result.Status, result.ErrorCode));
        }

        [Fact]
        public void UnlinkingADeviceFreesItsSlot()
        {
            var session = SsoSession("ilse", "ilse-pass");
            var line = Wait<FixedLandLinesResponse>(Dms(session).FetchFixedLandLines).FixedLandLines.Single();
            Assert.Equal(1, line.AvailableSlots);

            var result = Wait<DMSProvisioningResponse>(cb => Dms(session).UnlinkDevice(line.Devices.Single(), line, cb));
            Assert.Equal(ResponseStatus.SUCCESS, result.Status);
            var after = Wait<FixedLandLinesResponse>(Dms(session).FetchFixedLandLines).FixedLandLines.Single();
            Assert.Equal(2, after.AvailableSlots);
            Assert.Empty(after.Devices);
        }

        [Fact]
        public void SpecialNumbersTermsAndCallReportsGoWithTheImsAccount()
        {
            Talbetor.ImsAccount = "+3222000005";
            Talbetor.ImsPassword = "ims-erik-home";
            var dms = new DMSService();

            var numbers = Wait<SpecialNumberResponse>(dms.UpdateSpecialNumberList).SpecialNumbers;
            Assert.Equal(new[] { CallNumberAction.REDIRECT, CallNumberAction.REDIRECT_POPUP, CallNumberAction.CALL, CallNumberAction.CANCEL_POPUP },
                numbers.Select(n => n.Action));
            Assert.Equal("Conditions, version 4.", Wait<string>(cb => dms.UpdateTermsAndConditions("+3222000005", "ims-erik-home", "fr", cb)));

            var report = new CallQoSInformation { Destination = "022000099", Packetloss = "avr:1;wst:3;lst:0", CallRating = "5" };
            Assert.True(Wait<bool>(cb => dms.SendCallQoSInformation(report, cb)));
            Assert.Contains(Stand.Servers.Dms.QosReports, r => (string)r["Destination"] == "022000099" && (string)r["Packetloss"] == "avr:1;wst:3;lst:0");
        }

        [Fact]
        public void WrongImsPasswordGetsNoSpecialNumbersNorTerms()
        {
            Talbetor.ImsAccount = "+3222000005";
            Talbetor.ImsPassword = "wrong";
            var dms = new DMSService();

            var numbers = Wait<SpecialNumberResponse>(dms.UpdateSpecialNumberList);
            Assert.Equal(("ERROR_CREDENTIALS", null), (numbers.ErrorCode, numbers.SpecialNumbers));
            Assert.Null(Wait<string>(cb => dms.UpdateTermsAndConditions("+3222000005", "wrong", "fr", cb)));
        }

        private static NetworkQuality StunQuality()
        {
            var checker = new StunCheckerService();
            try
            {
                return Wait<NetworkQuality>(cb =>
                {
                    checker.RegisterQualityHandler(cb);
                    checker.StartStunChecks();
                });
            }
            finally
            {
                checker.StopStunChecks();
            }
        }

        [Fact]
        public void StunRepliesRateTheLinkGood()
        {
            Assert.Equal(NetworkQuality.GOOD, StunQuality());
        }

        [Fact]
        public void NoStunReplyMeansNoConnection()
        {
            var port = Constants.STUNServerPort;
            using (var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                Constants.STUNServerPort = ((IPEndPoint)silent.Client.LocalEndPoint).Port;
                try
                {
                    Assert.Equal(NetworkQuality.NO_CONNECTION, StunQuality());
                }
                finally
                {
                    Constants.STUNServerPort = port;
                }
            }
        }
    }
}
