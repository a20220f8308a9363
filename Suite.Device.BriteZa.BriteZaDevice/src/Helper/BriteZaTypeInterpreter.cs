using Suite.Device.Enums;

namespace Suite.Device.BriteZa.BriteZaDevice.Helper
{
    /// <summary>
    /// The kind of sensor an amplifier channel carries, by the channel layout the serial driver
    /// reads: 1 to 4 electrochemical, 5 the optode, 6 temperature, 7 pressure, 8 and 9 the analog
    /// inputs, 10 and up the STOX references of the electrochemical channels.
    /// </summary>
    public static class BriteZaTypeInterpreter
    {
        public static BriteZaCommonSettingSensorType GetDeviceChannelType(string deviceName, int channel)
        {
            switch (channel)
            {
                case 5:
                    return BriteZaCommonSettingSensorType.optode;
                case 6:
                    return BriteZaCommonSettingSensorType.temperature;
                case 7:
                    return BriteZaCommonSettingSensorType.pressure;
                case 8:
                case 9:
                    return BriteZaCommonSettingSensorType.analogin;
                default:
                    return BriteZaCommonSettingSensorType.electrochemical;
            }
        }
    }
}
