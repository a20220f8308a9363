namespace Suite.Device.QuavaRix.Driver
{
    /// <summary>
    /// The get position package holds the get position command
    /// </summary>
    public class GetPositionPackage : IPackage
    {
        public double[] get_position = new double[1];
        public int[] move_status = new int[1];
        public int[] tell_status = new int[1];

        /// <summary>
        /// Queries position and both statuses for the same channel in one command.
        /// </summary>
        public GetPositionPackage(int channel)
        {
            get_position[0] = channel;
            move_status[0] = channel;
            tell_status[0] = channel;
        }
    }
}
