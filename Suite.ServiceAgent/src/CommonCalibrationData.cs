/*
 * Entity for CommonDBEntities.CommonCalibrationDatas, matching CalibrationData: a Concentration
 * and Signal pair at a Time.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class CommonCalibrationData
    {
        public long Id { get; set; }
        public long CalibrationId { get; set; }
        public long Time { get; set; }
        public double Concentration { get; set; }
        public double Signal { get; set; }

    }
}
