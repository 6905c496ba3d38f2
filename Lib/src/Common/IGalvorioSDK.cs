/*
 * Declares the calling SDK's surface: initialisation and user agent, login and logout with a login
 * callback, placing and controlling one call (hold, mute, DTMF, terminate), status and quality
 * callbacks, log upload, device-management parameters, foreground and background notices, audio
 * routing and upgrade checks. On Android, AndroidGalvorioSDK implements it, and its InitSDK is
 * where the SDK modules are initialised and configured.
 */
using System;

namespace Lib.Common
{
    public interface IGalvorioSDK
    {
        void InitSDK();
        void InitUserAgent();
        void DisplayMyPhonenumber(bool enabled);
        void Login(string countryCode, string username, string password);
        void Logout();
        void RegisterLoginCallback(Action<LoginCallbackResult> callback);

        bool InitiateCall(string phoneNumber);

        bool IsAbleToHold { get; }
        void HoldCall();
        void UnHoldCall();
        void MuteCall();
        void UnMuteCall();
        void SendDtmf(string key);
        void TerminateCall();
        void RegisterCallStatusCallback(Action<CallStatusResponse> callback);
        void UnregisterCallStatusCallback(Action<CallStatusResponse> callback);
        void UploadLogs();
        void RegisterLogStatusCallback(Action<LogStatus> callback);
        string GetTermsAndConditionsVersion();
        string GetDMParameter(string parameter);
        void EnterForeground();
        void EnterBackground();
        string GetHandoverNumber();
        void RegisterCallQualityHandler(Action<CallQualityResponse> callback);
        void SwitchToSpeaker();
        void SwitchToEarphone();

        bool IsCheckingUpgrade { get; }
        void CheckUpgrade();
    }
}
