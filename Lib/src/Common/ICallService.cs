/*
 * Declares the call-control surface the app works against: placing a call with an optional success
 * callback, hanging up, hold, mute, handover to mobile, rating and number colour checks. Events
 * reach listeners through paired Register and Unregister methods for quality, duration, status,
 * handover and hangup, each pair taking the same delegate type. StartQualityCheck and
 * StopQualityCheck bracket quality reporting, whose updates arrive through the handlers registered
 * with RegisterQualityUpdateHandler.
 */
using System;
using Lib.Common.Enums;

namespace Lib.Common
{
    public interface ICallService
    {
        string CurrentPhoneNumber { get; }
        bool ShowHandoverButton { get; }

        void CallNumber(string phoneNumber, Action successCallback = null);

        string GetVoiceMailNumber();
        string GetLastCalledNumber();
        void HandoverToMobile();
        void HangupCall();
        void RateCall(CallRating rating);
        void RegisterQualityUpdateHandler(Action<NetworkQuality> callback);
        void UnregisterQualityUpdateHandler(Action<NetworkQuality> callback);
        bool CallActive { get; }
        bool IsAbleToHold { get; }

        void RegisterCallDurationUpdateHandler(Action<int> callback);
        void UnregisterCallDurationUpdateHandler(Action<int> callback);        

        void HoldCall();
        void UnHoldCall();
        void MuteCall();
        void UnMuteCall();
        void RegisterCallStatusCallback(Action<CallStatusResponse> callback);
        void UnregisterCallStatusCallback(Action<CallStatusResponse> callback);
        NumberColor CheckNumberColor(string number);
        void StartQualityCheck();
        void StopQualityCheck();
        void RegisterHandoverCallback(Action<bool> callback);
        void UnregisterHandoverCallback(Action<bool> callback);
        void RegisterHangupCallback(Action callback);
        void UnregisterHangupCallback(Action callback);
    }
}
