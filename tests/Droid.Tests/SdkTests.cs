/*
 * Exercises the Android SDK wrapper against the SDK stub. It covers login, call setup, status
 * transitions, call quality, DTMF, hold, hang-up, ignoring another session's status, and the
 * upgrade check. Callbacks arrive asynchronously, so each one is queued into a BlockingCollection
 * and read with Setup.Next, which waits up to 5 s. The wrapper instance comes from the shared
 * container, so Dispose unregisters the callbacks after each test.
 */
using System.Collections.Concurrent;
using System.Linq;
using Android.Content;
using Android.Support.V4.Content;
using Com.Galvorio.Rcs.Call;
using GalvorioStub;
using Lib.Common;
using Lib.Droid;
using Xunit;

namespace Droid.Tests
{
    /// <summary>
    /// AndroidGalvorioSDK and its receivers, driven through the SDK stand-in's broadcasts.
    /// </summary>
    public class SdkTests : System.IDisposable
    {
        readonly AndroidGalvorioSDK sdk;
        readonly BlockingCollection<LoginCallbackResult> logins = new BlockingCollection<LoginCallbackResult>();
        readonly BlockingCollection<CallStatusResponse> statuses = new BlockingCollection<CallStatusResponse>();

        public SdkTests()
        {
            Setup.Boot();
            sdk = (AndroidGalvorioSDK)IoC.Current.Resolve<IGalvorioSDK>();
        }

        public void Dispose()
        {
            // Method-group delegates for the same method and target compare equal, which lets this
            // new delegate instance name the handler registered earlier.
            sdk.UnregisterLoginCallback(logins.Add);
            sdk.UnregisterCallStatusCallback(statuses.Add);
        }

        void LogIn(string password)
        {
            sdk.RegisterLoginCallback(logins.Add);
            sdk.Login("+32", "22000001", password);
            // This helper only consumes the CONNECTING report. Callers read the outcome, CONNECTED
            // or DISCONNECTED, from logins themselves.
            Assert.Equal(LoginCallbackStatus.CONNECTING, Setup.Next(logins).Status);
        }

        void Call(string number)
        {
            // Logs in with a password the stub accepts (CONNECTED follows), then waits for
            // OUTGOING, so each test starts from a placed call.
            LogIn("ims-anna");
            Assert.Equal(LoginCallbackStatus.CONNECTED, Setup.Next(logins).Status);
            sdk.RegisterCallStatusCallback(statuses.Add);
            Assert.True(sdk.InitiateCall(number));
            Assert.Equal(CallStatus.OUTGOING, Setup.Next(statuses).CurrentStatus);
        }

        [Fact]
        public void CallConnectsReportsQualityHoldsAndHangsUp()
        {
            var qualities = new BlockingCollection<CallQualityResponse>();
            sdk.RegisterCallQualityHandler(qualities.Add);
            Call("022000002");
            Assert.Equal(CallStatus.ALERTING, Setup.Next(statuses).CurrentStatus);
            var connected = Setup.Next(statuses);
            Assert.Equal(CallStatus.CONNECTED, connected.CurrentStatus);
            // PreviousStatus holds the state just left, which here is ALERTING.
            Assert.Equal(CallStatus.ALERTING, connected.PreviousStatus);

            var quality = Setup.Next(qualities);
            // Delay, jitter and packet loss are compared as one array, so a mismatch shows all
            // three values.
            Assert.Equal(new[] { 60, 20, 1 }, new[] { quality.Delay, quality.Jitter, quality.Packetloss });
            Assert.Equal("+32400000001", sdk.GetHandoverNumber());
            sdk.SendDtmf("5");
            // Sdk.SentDtmf is the stub's record of sent digits, separate from the wrapper field
            // sdk.
            Assert.Equal("5", Sdk.SentDtmf.Last());

            sdk.HoldCall();
            Assert.Equal(CallStatus.HOLD, Setup.Next(statuses).CurrentStatus);
            Assert.True(sdk.IsAbleToUnHold);
            sdk.TerminateCall();
            var idle = Setup.Next(statuses);
            Assert.Equal(CallStatus.IDLE, idle.CurrentStatus);
            // A normal hang-up ends with SipCause 0, unlike the busy case in the next test.
            Assert.Equal(0, idle.SipCause);
            sdk.UnregisterCallQualityHandler(qualities.Add);
        }

        [Fact]
        public void BusyCalleeEndsIdleWithItsSipCause()
        {
            Call("022999486");
            var idle = Setup.Next(statuses);
            Assert.Equal(CallStatus.IDLE, idle.CurrentStatus);
            Assert.Equal(486, idle.SipCause);
            // For this number the test expects the same value in both SipCause and SipStatus.
            Assert.Equal(486, idle.SipStatus);
        }

        [Fact]
        public void StatusOfAnotherSessionIsIgnored()
        {
            Call("022999480");
            // A session the wrapper did not start (busy callee) ends while ours keeps ringing.
            var other = CallApi.InitiateAudioCall("022999486");
            Assert.Equal(CallStatus.ALERTING, Setup.Next(statuses).CurrentStatus);
            // TryTake with a 1 s timeout must fail. The other session's status changes must never
            // reach this callback.
            Assert.False(statuses.TryTake(out _, 1000));
            sdk.TerminateCall();
            Assert.Equal(CallStatus.IDLE, Setup.Next(statuses).CurrentStatus);
        }

        [Fact]
        public void WrongImsPasswordIsAuthFailure()
        {
            // LogIn consumes CONNECTING, so the next login result is the one that carries the
            // failure.
            LogIn("wrong");
            var result = Setup.Next(logins);
            Assert.Equal(LoginCallbackStatus.DISCONNECTED, result.Status);
            Assert.Equal(LoginCallbackReason.AUTH_FAILED, result.Reason);
        }

        [Fact]
        public void ForcedUpgradeIsReadFromTheUpgradeInfo()
        {
            var results = new BlockingCollection<UpgradeResult>();
            var receiver = new AndroidUpgradeCallbackReceiver();
            receiver.AddCallback(results.Add);
            var manager = LocalBroadcastManager.GetInstance(Android.App.Application.Context);
            // One receiver listens for both upgrade actions on the local broadcast manager, and
            // its callback fills results.
            manager.RegisterReceiver(receiver, new IntentFilter("com.galvorio.rcs.upgrade.CHECK_RESULT"));
            manager.RegisterReceiver(receiver, new IntentFilter("com.galvorio.rcs.upgrade.NEW_VERSION"));

            sdk.CheckUpgrade();
            // The flag is checked right after CheckUpgrade, before the test waits on results.
            Assert.True(sdk.IsCheckingUpgrade);
            var result = Setup.Next(results);
            Assert.Equal(UpgradeStatus.HAS_NEW_VERSION, result.Status);
            Assert.True(result.ForceUpgrade);
            Assert.Equal("https://127.0.0.1/app", result.UpgradeUrl);
            manager.UnregisterReceiver(receiver);
        }
    }
}
