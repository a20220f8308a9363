namespace Suite.Device.Multimeter.Wrapper
{
    /// <summary>
    /// Holds one channel's sensor and pre-amplifier settings, identified by ChannelNumber.
    /// </summary>
    public class MultimeterChannelSettings
    {
        public MultimeterChannelSettings()
        {

        }
        public int Sensor;//this value is named to match with multimeter Validation Error message, which is show to the user.
        public int PreAmp;//this value is named to match with multimeter Validation Error message, which is show to the user.
        public int ChannelNumber;
    }
}
