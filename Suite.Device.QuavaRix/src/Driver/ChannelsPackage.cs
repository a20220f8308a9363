namespace Suite.Device.QuavaRix.Driver
{
    /// <summary>
    /// The IPackage for getting the active channels
    /// </summary>
    public class ChannelsPackage : IPackage
    {
        /// <summary>
        /// Sent as empty fields; the device fills them in its reply.
        /// </summary>
        public int[] getactivechannels = new int[]
        {
        };
        public string gettemptype = "";
    }
}
