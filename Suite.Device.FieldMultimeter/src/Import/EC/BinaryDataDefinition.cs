/*
 * Plain property holders for a binary data block and its channels. Each channel has an index,
 * label, sensor type, calibration type, and raw and converted units; the block has a locator,
 * label, channel count, sample frequency and clock id. InvalidBinaryDefinition is an exception
 * type that carries no data.
 */
using System.Collections.Generic;
using Suite.Device.Enums;
using Suite.Foundation;

namespace Suite.Device.FieldMultimeter.Import.EC {
    internal class BinaryDataChannelDefinition {
        public int Index { get; set; }
        public string Label { get; set; }
        public SensorType SensorType { get; set; }
        public CalibrationType CalibrationType { get; set; }
        public SensorUnit RawSensorUnit { get; set; }
        public SensorUnit SensorUnit { get; set; }
    }

    internal class BinaryDataDefinition {
        public string Locator { get; set; }
        public string Label { get; set; }
        public int ChannelCount { get; set; }
        public int SampleFrequency { get; set; }
        public int ClockId { get; set; }
        /// <summary>
        /// A public field, not a property, with no initializer, so it is null until assigned.
        /// </summary>
        public IList<BinaryDataChannelDefinition> Channels;
    }

    internal class InvalidBinaryDefinition : System.Exception { }
}
