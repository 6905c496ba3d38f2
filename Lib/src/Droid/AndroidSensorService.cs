/*
 * Keeps the screen off while something covers the proximity sensor, using Android's proximity wake
 * lock, and separately registers a listener for proximity readings. The constructor takes the
 * system services, the default proximity sensor, the wake lock and the listener, and every later
 * call works on those same objects. The lock calls and the sensor calls are independent, so
 * callers pair ActivateLock with DeactivateLock and EnableSensor with DisableSensor themselves.
 */
using Android.Content;
using Android.Hardware;
using Android.OS;
using Lib.Common.Calling;
using static Android.Hardware.SensorManager;

namespace Lib.Droid
{
    public class AndroidSensorService : SensorService
    {
        private SensorManager sensorManager;
        private Sensor sensor;
        private PowerManager pm;
        private PowerManager.WakeLock _wakeLock;
        private SensorEventListener listener;

        public AndroidSensorService()
        {
            sensorManager = (SensorManager)Android.App.Application.Context.GetSystemService(Context.SensorService);
            sensor = sensorManager.GetDefaultSensor(SensorType.Proximity);
            pm = (PowerManager)Android.App.Application.Context.GetSystemService(Context.PowerService);
            // Holding a ProximityScreenOff lock lets the system blank the screen while the
            // proximity sensor reports something close.
            _wakeLock = pm.NewWakeLock(WakeLockFlags.ProximityScreenOff, "WakeDeviceReceiver");
            listener = new SensorEventListener(this);
        }

        public override void ActivateLock()
        {
            // Checking IsHeld makes repeated calls harmless, so the lock is acquired once however
            // often this runs.
            if (!_wakeLock.IsHeld)
            {
                _wakeLock.Acquire();
            }
        }

        public override void DeactivateLock()
        {
            if (_wakeLock.IsHeld)
            {
                _wakeLock.Release();
            }
        }

        public override void EnableSensor()
        {
            // Registers the same listener instance that DisableSensor removes, so unregistering
            // finds it.
            sensorManager.RegisterListener(listener, sensor, SensorDelay.Normal);
        }

        public override void DisableSensor()
        {
            sensorManager.UnregisterListener(listener);
        }
    }
}
