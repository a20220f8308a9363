/*
 * Entity for ExperimentDB.CalibrationDatas: one Concentration and Signal pair at a Time, under a
 * CalibrationId.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class CalibrationData
    {
        public long Id { get; set; }
        public long CalibrationId { get; set; }
        public long Time { get; set; }
        public double Concentration { get; set; }
        public double Signal { get; set; }
    }
}
