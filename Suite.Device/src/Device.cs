/*
 * Base device record with an id, a type and a serial number, plus 12-bit and 16-bit board number
 * lists for subclasses.
 */
using Suite.Device.Enums;

namespace Suite.Device
{
    /// <summary>
    /// Represents a base device in the system.
    /// Base class for all devices.
    /// </summary>
    public class Device
    {
        protected static readonly int[] Allowed12BitBoards = new[] { 11, 21, 22, 23, 24 };
        protected static readonly int[] Allowed16BitBoards =
            new[]
            {
            77, 12, 14, 18, 22, 23, 24, 31, 40, 41, 42, 43, 44, 45, 50
            };

        private string _name;

        public long Id { get; set; }

        public string Name
        {
            get
            {
                // Without a stored name, including an empty one, the name is built from type and
                // serial number in the form "<type> S/N <serial>".
                return !string.IsNullOrEmpty(_name) ? _name : string.Format("{0} S/N {1}", DeviceType, SerialNumber);
            }
            set
            {
                _name = value;
            }
        }

        public DeviceType DeviceType { get; set; }

        public string SerialNumber { get; set; }
    }
}
