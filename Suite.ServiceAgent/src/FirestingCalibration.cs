/*
 * Entity for ExperimentDB.FirestingCalibrations, property for property the same as
 * CommonFirestingCalibration, so rows map across field by field. All values apart from FiberType
 * are long, so none can hold a fraction.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class FirestingCalibration
    {
        public long Id { get; set; }
        public long SensorId { get; set; }
        public long TimeCreated { get; set; }
        public long TemperatureHigh { get; set; }
        public long TemperatureLow { get; set; }
        public long Pressure { get; set; }
        public long Humidity { get; set; }
        public long Salinity { get; set; }
        public long Period { get; set; }
        public long LedIntensity { get; set; }
        public long PDAampLevel { get; set; }
        public long TempPeriod { get; set; }
        public string FiberType { get; set; }
        public long BkgComp { get; set; }
        public long RefDuration { get; set; }
        public long CommentId { get; set; }

        /// <summary>
        /// The second group is also whole numbers and, like the first, has no nullable member, so
        /// each must be given a value.
        /// </summary>
        public long DPHI0 { get; set; }
        public long DPHI100 { get; set; }
        public long Factor_f { get; set; }
        public long Factor_m { get; set; }
        public long comp_m_T { get; set; }
        public long comp_tau0_T { get; set; }
        public long comp_KSV_T { get; set; }
    }
}
