/*
 * Mirrors a SensorCalibration link row written by CreateSensorCalibration, where Calibrationid
 * holds the calibration id.
 */
namespace Suite.ServiceAgent
{
    public class SensorCalibration
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public long SensorId { get; set; }
        public long Calibrationid { get; set; }
    }
}
