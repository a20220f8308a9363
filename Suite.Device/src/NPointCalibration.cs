using System;
using System.Collections.Generic;
using Suite.Device.Enums;

namespace Suite.Device
{
    /// <summary>
    /// Linear calibration fitted from n points.
    /// </summary>
    public class NPointCalibration : ICalibration
    {
        public long Id { get; set; }

        public double Slope { get; set; }

        public double Intercept { get; set; }

        /// <summary>
        /// Regression coefficient of determination.
        /// </summary>
        public double R2 { get; set; }

        public long CommentId { get; set; }

        /// <summary>
        /// Database ID of the sensor this calibration belongs to.
        /// </summary>
        public long SensorId { get; set; }

        /// <summary>
        /// Calibration comment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Time when this calibration was created in the local time.
        /// </summary>
        public DateTime TimeCreated { get; set; }

        /// <summary>
        /// Database ID of the experiment when this calibration was created.
        /// </summary>
        public long ExperimentId { get; set; }

        /// <summary>
        /// All calibration points (signal, reference concentration) used to build this calibration.
        /// </summary>
        public IList<CalibrationPoint> Points { get; set; }

        /// <summary>
        /// Units of the calibration, e.g. uMol/l.
        /// </summary>
        public SensorUnit Unit { get; set; }

        /// <summary>
        /// Comment starts empty rather than null, and Points and Unit are left at their defaults.
        /// </summary>
        public NPointCalibration(long experimentId)
        {
            Comment = "";           // Initialise comments
            ExperimentId = experimentId;
        }

        public NPointCalibration()
        {
            Comment = "";
        }

    }
}
