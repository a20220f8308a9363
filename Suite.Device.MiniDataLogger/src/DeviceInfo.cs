/*
 * Immutable identity of a connected logger: the firmware and hardware versions as parsed from its
 * replies, plus its integer serial number.
 */
namespace Suite.Device.MiniDataLogger
{
    public class DeviceInfo
    {
        public DeviceInfo(System.Version fwVersion, System.Version hwVersion, int serialNo)
        {
            FwVersion = fwVersion;
            HwVersion = hwVersion;
            SerialNo = serialNo;
        }

        public System.Version FwVersion { get; private set; }

        public System.Version HwVersion { get; private set; }

        public int SerialNo { get; private set; }
    }
}
