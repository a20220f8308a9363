/*
 * Watches light sensor values and raises an event when the light turns on or off, judged against
 * calibrated on and off reference signals. UpdateValue classifies each sample, skips samples
 * between the two thresholds, and compares the result with the last known state, which starts as
 * off.
 */
using System;
using log4net;
using Suite.Device.Interfaces;
namespace Suite.Device.Sensors
{
    public class LightSensorSpecific : ISensorSpecific
    {
        public event EventHandler LightToOnChanged;

        public event EventHandler LightToOffChanged;
        /// <summary>
        /// Starts false, so the first "on" reading raises LightToOnChanged, while a first "off"
        /// reading raises nothing.
        /// </summary>
        private bool? _isPreviousLightOn = false;

        public bool? IsLightOn { get; set; }

        public double? LightOnSignal { get; set; }

        public double? LightOffSignal { get; set; }

        public bool IsCalibrated{ get; set; }

        private bool? IsCurrentLightOn(double lastSignal)
        {
            bool? res = null;
            // Returns on at 95% or more of LightOnSignal and off at 105% or less of
            // LightOffSignal. It returns null otherwise, or when not calibrated. Example: with on
            // 2.0 and off 0.1, 1.9 is on, 0.105 is off and 1.0 is undecided.
            if (IsCalibrated)
            {
                if (lastSignal >= LightOnSignal * 0.95)
                {
                    res = true;
                }
                else
                {
                    if (lastSignal <= LightOffSignal * 1.05)
                    {
                        res = false;
                    }
                }
            }
            return res;
        }

        public void UpdateValue(SensorData sensorData)
        {
            if (this.LightOnSignal != null && this.LightOffSignal != null)
            {
                bool? light = IsCurrentLightOn(sensorData.Value);
                // An undecided sample keeps the previous state, so values between the thresholds
                // never toggle it.
                if (light != null)
                {
                    if (_isPreviousLightOn == true && light == false)
                    {
                        if (this.LightToOffChanged != null)
                        {
                            Log.Info(string.Format("{0}:{1} Light changed to off, value: {2}", sensorData.Time, sensorData.Time.Millisecond , sensorData.Value));
                            Console.WriteLine(string.Format("{0}:{1} Light changed to off, value: {2}", sensorData.Time, sensorData.Time.Millisecond, sensorData.Value));
                            EventArgs e = new LightOffEventArgs<SensorData>(sensorData);
                            this.LightToOffChanged(this, e);
                        }
                        // The state changes even when no handler is attached.
                        _isPreviousLightOn = false;
                    }
                    else if (_isPreviousLightOn == false && light == true)
                    {
                        if (this.LightToOnChanged != null)
                        {
                            this.LightToOnChanged(this, null); // No arguments needed LightChangedToOff is enough. 
                        }
                        _isPreviousLightOn = true;
                    }
                }
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
