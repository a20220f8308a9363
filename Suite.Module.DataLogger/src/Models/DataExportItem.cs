using System;

namespace Suite.Module.DataLogger.Models
{
    /// <summary>
    /// Data structure for datalogger export
    /// </summary>
    public struct DataExportItem
    {
        /// <summary>
        /// Time stamp after data was de-queued from DataBuffer
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// UnCalibrated firesting data in Analog value
        /// </summary>
        public double? UnCalibratedValue { get; set; }
        /// <summary>
        /// Calibrated Firesting data
        /// </summary>
        public double CalibratedValue { get; set; }

        /// <summary>
        /// Motor Z Position
        /// </summary>
        public long MotorPositionZ { get; set; }

        /// <summary>
        /// Calibration Set ID
        /// </summary>
        public long? CalibrationID { get; set; }
    }
}
