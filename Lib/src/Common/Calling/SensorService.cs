namespace Lib.Common.Calling
{
    /// <summary>
    /// Service for controlling the proximity sensor on a platform-specific basis
    /// </summary>
    public abstract class SensorService : ISensorService
    {
        /// <summary>
        /// Previous status of proximity sensor (true is on, false is off)
        /// </summary>
        private bool previousStatus;

        /// <summary>
        /// Callback that will be called when sensor enabled or status changes
        /// </summary>
        private System.Action<bool> callback;

        /// <summary>
        /// Active the proximity sensor lock
        /// </summary>
        public abstract void ActivateLock();

        /// <summary>
        /// Deactivate the proximity sensor lock
        /// </summary>
        public abstract void DeactivateLock();

        /// <summary>
        /// Enable on device proximity sensor
        /// </summary>
        public abstract void EnableSensor();

        /// <summary>
        /// Disable on device proximity sensor
        /// </summary>
        public abstract void DisableSensor();

        /// <summary>
        /// Gets if the proximity sensor is on (true) or off (false)
        /// </summary>
        public bool Activated
        {
            // Reflects the last value passed to UpdateSensorStatus and starts as false, whatever
            // the hardware state.
            get { return previousStatus; }
        }

        /// <summary>
        /// Creates the sensor service
        /// </summary>
        public SensorService()
        {
        }

        /// <summary>
        /// Register callback, callback is called everytime sensor status changes
        /// </summary>
        /// <param name="callback">Callback that will be excecuted whenever proximity sensor changes</param>
        public void RegisterSensorListener(System.Action<bool> callback)
        {
            // Only one listener is kept; registering again replaces the previous callback.
            this.callback = callback;
        }

        /// <summary>
        /// Update the proximity sensor status
        /// </summary>
        /// <param name="enabled"></param>
        public void UpdateSensorStatus(bool enabled)
        {
            // Only a change from the last known status is logged and reported, so repeated
            // readings with the same value do not reach the callback.
            if (enabled != previousStatus)
            {
                Logger.Writeline("ProximitySensor " + (enabled ? "enabled" : "disabled"));
                if (callback != null)
                    callback(enabled);
            }

            // Stored after the callback runs, so Activated still returns the old status while the
            // callback executes.
            previousStatus = enabled;
        }
    }
}
