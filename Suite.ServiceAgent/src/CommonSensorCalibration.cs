/*
 * Link row in CommonDBEntities holding ExperimentId, SensorId and Calibrationid keys, all long.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class CommonSensorCalibration
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public long SensorId { get; set; }
        public long Calibrationid { get; set; }
    }
}
