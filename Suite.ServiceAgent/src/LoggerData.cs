/*
 * Holds one logger reading for a sensor at Time. CalibrationId and both signal values are
 * nullable, so a row can carry no reading, and it also has an IsEmpty flag and MotorPositionZ.
 */
using System;

namespace Suite.ServiceAgent
{
    public class LoggerData
    {
        public long Id { get; set; }
        public long LoggerId { get; set; }
        public long SensorId { get; set; }
        public Nullable<long> CalibrationId { get; set; }
        public Nullable<double> SensorSignal { get; set; }
        public Nullable<double> CalibratedSensorSignal { get; set; }
        public long Time { get; set; }
        public bool IsEmpty { get; set; }
        public long MotorPositionZ { get; set; }
    }
}
