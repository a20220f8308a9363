/*
 * Event data carrying the SensorData sample at which the light switched off, as passed to
 * LightToOffChanged handlers.
 */
using System;

namespace Suite.Device.Sensors
{
    public class LightOffEventArgs<T> : EventArgs
    {
        public SensorData sensorData;

        public LightOffEventArgs(SensorData sensorData)
        {
            this.sensorData = sensorData;
        }
    }
}
