/*
 * Describes how one data column becomes a channel: its name, units, sensor type, calibration
 * state, and where its raw value sits in each data row. The ImporterUtilities settings builders
 * fill these in from the definition file's column metadata.
 */
using Suite.Foundation;

namespace Suite.Device.FieldMultimeter.Import
{
    public class ChannelSettings
    {
        #region Properties

        public bool IsCalibrated { get; set; }
        public string Name { get; set; }
        public Enums.SensorUnit Unit { get; set; }
        public Enums.SensorUnit RawUnit { get; set; }
        public Enums.SensorType Type { get; set; }
        public string TypeId { get; set; }
        public int Index { get; set; }
        public bool HasChannelBeenUsed { get; set; }
        public long SensorId { get; set; } // ID of sensor located in DB

        public ICalibration Calibration { get; set; }
        public CalibrationType CalibrationType { get; set; }
        /// <summary>
        /// Position of the raw-value column within the metadata column array; row conversion uses
        /// it directly as the field index into each tab-split data line.
        /// </summary>
        public int ReferenceIndex { get; set; }

        #endregion
    }
}
