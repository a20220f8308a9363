using System;

using Suite.Device.Interfaces;

namespace Suite.Infrastructure
{
    /// <summary>
    /// StoredDataPoint for charting purpose
    /// </summary>
    public struct ChartObject
    {
        /// <summary>
        /// Measurement Id
        /// </summary>
        public int Id { get; set; }
        
        /// <summary>
        /// The configuration of the sensor at time of measurement last value
        /// </summary>
        public ISensor Sensor { get; set; }

        ///<summary>
        /// The timestamp of the measurement
        ///</summary>
        public DateTime Category { get; set; }

        /// <summary>
        /// The value of the measurement
        /// </summary>
        public double? ValueY { get; set; }
        
        /// <summary>
        /// The second result of the measurement (only used for pH)
        /// </summary>
        public double? ValueY2 { get; set; }

        /// <summary>
        /// The calibration used by measurement
        /// </summary>
        public string Tooltip { get; set; }

        /// <summary>
        /// Calibration Id
        /// </summary>
        public int CalibrationId
        {
            // Because this is a struct, an unset CalibrationId reads 0, and a ChartObject taken
            // from a list is a copy, so changing it leaves the stored one unchanged. Category
            // carries the measurement timestamp.
            get;
            set;
        }



        /// <summary>
        /// The third result of the measurement
        /// </summary>
        public double? ValueY3 { get; set; }

    }
}
