using System;

namespace Suite.Device
{
    /// <summary>
    /// One measured pair used to fit a calibration line.
    /// </summary>
    public class CalibrationPoint
    {
        public double Signal { get; set; }   // Sensor signal in raw units, e.g. mV
        public double Concentration { get; set; }    // Calibration sample concentration, e.g. µmol/l
        public DateTime Time { get; set; }          // Time that this point was acquired
    }
}
