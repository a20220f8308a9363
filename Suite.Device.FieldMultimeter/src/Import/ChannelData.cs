/*
 * Holds one channel's reading from a single data row: its raw value, its calibrated value when one
 * was found, and its channel index.
 */
namespace Suite.Device.FieldMultimeter.Import
{
    public class ChannelData
    {
        public ChannelData()
        {
        }

        #region Properties

        public double RawValue { get; set; }
        public double CalibratedValue { get; set; }
        public int Index { get; set; }

        #endregion
    }
}
