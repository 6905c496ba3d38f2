using System;

namespace Lib.Common.Calling
{
    /// <summary>
    /// Proximity-driven screen lock during calls; the callback is given a bool on each sensor
    /// change.
    /// </summary>
    public interface ISensorService
    {
        void RegisterSensorListener(Action<bool> callback);
        void ActivateLock();
        void DeactivateLock();
        void UpdateSensorStatus(bool enabled);

        /// <summary>
        /// Returns true if the screenlock is activated.
        /// </summary>
        bool Activated { get; }

        /// <summary>
        /// Enable the proximity sensor.
        /// </summary>
        void EnableSensor();

        /// <summary>
        /// Disable the proximity sensor.
        /// </summary>
        void DisableSensor();
    }
}
