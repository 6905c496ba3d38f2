/*
 * Checks how the shared library places a dialled call and judges call quality, through the
 * Services base fixture with scripted navigator, SDK and HTTP fakes. The constructor loads a
 * special-number list through the special number manager, with the DM parameter answering "7", so
 * each test starts with four rules stored. TestCallService stubs the platform steps of CallService
 * and writes the steps that show which way a call went into the shared done list. Dialogs from the
 * navigator fake add their message into that same list.
 */
using System;
using System.Collections.Generic;
using Lib.Common;
using Lib.Common.Calling;
using Lib.Common.DMS;
using Lib.Common.Enums;
using Xunit;

namespace Common.Tests
{
    public class CallingTests : Services
    {
        /// <summary>
        /// Four rules: ^1313$ cancels with a popup, ^12 calls, ^1 redirects, ^0900 redirects after
        /// a popup. 1207 matches both ^12 and ^1 and is expected via Wi-Fi, so the CALL rule
        /// applies there. 112 matches only ^1 and goes to the mobile.
        /// </summary>
        private const string SpecialNumbers = Success + "},\"SpecialNumList\":["
            + "{\"number\":\"1313\",\"number_regex\":\"^1313$\",\"action\":\"CANCEL_POPUP\"},"
            + "{\"number\":\"12\",\"number_regex\":\"^12\",\"action\":\"CALL\"},"
            + "{\"number\":\"1\",\"number_regex\":\"^1\",\"action\":\"REDIRECT\"},"
            + "{\"number\":\"0900\",\"number_regex\":\"^0900\",\"action\":\"REDIRECT_POPUP\"}]}";

        private readonly List<string> done = new List<string>();

        public CallingTests()
        {
            // The dialog's second argument, a message key such as backend_callnotpossible, is what
            // gets recorded.
            Navigator.On["ShowSingleButtonDialog"] = a => { done.Add((string)a[1]); return null; };
            // The value this returns becomes the stored specialNumberVersion, as the last test
            // checks.
            Sdk.On["GetDMParameter"] = a => "7";
            Http.On["GetSpecialNumberList"] = Fake.Reply(SpecialNumbers);
            IoC.Current.Resolve<ISpecialNumberManager>().CheckUpdatedSpecialNumberList();
        }

        private class TestCallService : CallService
        {
            public List<string> Done;
            protected override void PlayHandoverSound() { }
            protected override void AddCallToRecentCalls(string phoneNumber, DateTime date, int duration, CallType callType) { }
            protected override void InitiateCallOnCallScreen(string phoneNumber) { }
            /// <summary>
            /// Each recorded line names the path taken and the number after clean-up; "0900 12 34"
            /// becomes "confirm 09001234".
            /// </summary>
            protected override void ConfirmCallingViaMobile(string phoneNumber) { Done.Add("confirm " + phoneNumber); }
            protected override void CallViaMobile(string phoneNumber) { Done.Add("mobile " + phoneNumber); }
            protected override void ShowCallRatingScreen() { }
            public override string GetVoiceMailNumber() { return null; }
            public override string GetLastCalledNumber() { return null; }
            protected override bool IsAllowedToCallNative { get { return true; } }
            // A call over Wi-Fi first checks the microphone; a refused one marks that path.
            protected override bool IsMicrophoneEnabled { get { return false; } }
            protected override void ShowMicrophoneError() { Done.Add("via wifi"); }
            protected override void StartCallBackground() { }
            protected override void StopCallBackground() { }
        }

        [Theory]
        [InlineData("02/123 45 67", "backend_nospecialcharacters")]
        [InlineData("(02) 123-45_67", "via wifi")]
        [InlineData("1207", "via wifi")]
        [InlineData("112", "mobile 112")]
        [InlineData("0900 12 34", "confirm 09001234")]
        [InlineData("1313", "backend_callnotpossible")]
        public void CallNumberFollowsValidityAndSpecialNumberAction(string number, string expected)
        {
            // The shared list lets dialog messages and call paths be checked together.
            var callService = new TestCallService { Done = done };

            callService.CallNumber(number);

            // Exactly one outcome per number: either a dialog message or one call path.
            Assert.Equal(new[] { expected }, done);
        }

        [Fact]
        public void QosAdviceKeepsDefaultThresholdsWhenDmHasNone()
        {
            // Registers a fake Wi-Fi helper so the service has one to use.
            IoC.Current.Register(Fake.Of<IWifiHelper>(out _));
            // An empty DM parameter leaves the service on its own default thresholds.
            Sdk.On["GetDMParameter"] = a => "";
            var qos = new AudioQoSService();
            AudioQoSResult result = null;
            qos.SetCallback(r => result = r);

            qos.UpdateDMParameters();
            // Finds the handler the service gave the SDK fake and feeds it a measured sample
            // directly.
            var report = (Action<CallQualityResponse>)Sdk.Args[Sdk.Calls.IndexOf("RegisterCallQualityHandler")][0];
            report(new CallQualityResponse { Delay = 50, Jitter = 20, Packetloss = 1 });

            Assert.Equal(NetworkQuality.GOOD, result.Quality);
            Assert.False(result.ShouldHandover);
        }

        [Fact]
        public void ListReplyWithFailedAcknowledgementKeepsStoredList()
        {
            Sdk.On["GetDMParameter"] = a => "8";
            // A refusal offering a newer version, "8", must change nothing that is stored.
            Http.On["GetSpecialNumberList"] = Fake.Reply("{\"Acknowledgement\":{\"Result\":\"FAILURE\",\"ErrorCode\":\"ERROR_CREDENTIALS\"}}");
            IoC.Current.Resolve<ISpecialNumberManager>().CheckUpdatedSpecialNumberList();

            // A fresh manager has to load the stored list, so 112 still redirects and the version
            // stays "7".
            IoC.Current.Register<ISpecialNumberManager, SpecialNumberManager>();
            Assert.Equal(CallAllowedStatus.VIA_MOBILE, IoC.Current.Resolve<ISpecialNumberManager>().CheckNumber("112"));
            Assert.Equal("7", Config["specialNumberVersion"]);
        }
    }
}
