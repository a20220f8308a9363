/*
 * Holds one timed value for a measurement. The raw, calibrated and temperature values are
 * nullable, and IsEmpty is kept as a separate flag.
 */
using System;

namespace Suite.ServiceAgent
{
    public class RateMeasurementData
    {
        public long Id { get; set; }
        public long MeasurementId { get; set; }
        public long Time { get; set; }
        public Nullable<double> SensorValue { get; set; }
        public bool IsEmpty { get; set; }
        public Nullable<double> SensorValueCalibrated { get; set; }
        public Nullable<double> TemperatureSensorCalibrated { get; set; }
    }
}
