namespace Suite.Device.QuavaRix.Driver
{
    /// <summary>
    /// The AbortPackage it stops the motion for a specific axis
    /// </summary>
    public class AbortPackage : IPackage
    {
        public double[] abort_motion = new double[1];
        public int[] tell_status = new int[1];

        /// <summary>
        /// Stops the channel and asks for its status in the same command.
        /// </summary>
        public AbortPackage(int channel)
        {
            abort_motion[0] = channel;
            tell_status[0] = channel;
        }
    }
}
