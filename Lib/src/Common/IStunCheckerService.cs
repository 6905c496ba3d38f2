/*
 * Starts and stops STUN checks and reports network quality to a handler.
 */
using System;

namespace Lib.Common
{
    public interface IStunCheckerService
    {
        void StartStunChecks();
        void StopStunChecks();
        void RegisterQualityHandler(Action<NetworkQuality> callback);
    }
}
