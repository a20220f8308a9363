/*
 * Entity for ExperimentDB.CalibrationImports, pairing an experiment and sensor with an
 * ImportedCalibrationId, all long.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class CalibrationImport
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public long SensorId { get; set; }
        public long ImportedCalibrationId { get; set; }
    }
}
