/*
 * Contract for call quality reporting across a call's life; no member returns a value, so any
 * AudioQoSResult reaches callers only through SetCallback's Action.
 */
using Lib.Common.Enums;
using System;

namespace Lib.Common.Calling
{
    public interface IAudioQoSService
    {
        void UpdateDMParameters();
        void SetCallback(Action<AudioQoSResult> callback);
        void StartCall(string destination);
        void StopCall(int duration);
        void HandoverInitiated();
        void RateCall(CallRating rating);
        void SendAllCallReports();
        void SetCause(string cause);
    }
}
