/*
 * Forwards proximity sensor readings to ISensorService as a near or far flag; other sensor types
 * and accuracy changes are ignored.
 */
using System;
using Android.Hardware;
using Lib.Common.Calling;

namespace Lib.Droid
{
    public class SensorEventListener : Java.Lang.Object, ISensorEventListener
    {
        ISensorService sensorService;

        public SensorEventListener(ISensorService sensorService)
        {
            this.sensorService = sensorService;
        }
        public void OnAccuracyChanged(Sensor sensor, [Android.Runtime.GeneratedEnum] SensorStatus accuracy)
        {

        }

        public void OnSensorChanged(SensorEvent e)
        {
            if (e.Sensor.Type == Android.Hardware.SensorType.Proximity)
            {
                // Only a reading of exactly 0 counts as near, e.g. 0 gives true while 5 gives
                // false.
                if (e.Values[0] == 0)
                {
                    sensorService.UpdateSensorStatus(true);
                }
                else
                {
                    sensorService.UpdateSensorStatus(false);
                }
            }
        }
    }
}
