namespace Suite.Device.QuavaRix.Driver
{
    /// <summary>
    /// Used to obtain the axis for a specific channel
    /// </summary>
    public class ChannelAxisPackage : IPackage
    {
        public int[] getaxis = { 1 };
        public int[] get_RGB = new int[1];

        /// <summary>
        /// The channel is placed in element 0; the reply's element 1 carries the axis.
        /// </summary>
        public ChannelAxisPackage(int channel)
        {
            get_RGB[0] = channel;
	        getaxis[0]=channel; 
        }
    }
}
