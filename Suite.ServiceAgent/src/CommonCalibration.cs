/*
 * Entity for the CommonDBEntities.CommonCalibrations set, property for property the same as
 * Calibration, so a row maps across the experiment and common databases field by field.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class CommonCalibration
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public long SensorId { get; set; }
        public double Slope { get; set; }
        public double Intercept { get; set; }
        public double r2 { get; set; }
        /// <summary>
        /// Nullable here, unlike CommentId on the expression and Firesting calibration entities,
        /// which is a plain long.
        /// </summary>
        public long? CommentId { get; set; }
        public long TimeCreated { get; set; }
        public string Unit { get; set; }
        public long Polarisation { get; set; }
        public long Gain { get; set; }
        public long temp_comp_ANumber { get; set; }
        public long temp_comp_as { get; set; }
        public long temp_comp_bs { get; set; }
        public long Calibration_temp { get; set; }
        public long Calibration_pressure { get; set; }
        public long Calibration_relative_humidity { get; set; }
        public string Sensor_Serial { get; set; }
        public long Salinity { get; set; }
    }
}
