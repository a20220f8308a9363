namespace Suite.Device.QuavaRix.Driver
{
    /// <summary>
    /// The IPackage for getting the status of a single axis
    /// </summary>
    public class MoveStatusPackage : IPackage
    {
        public int[] move_status = new int[1];

        /// <summary>
        /// Serialised as {"move_status":[channel]}.
        /// </summary>
        public MoveStatusPackage(int channel)
        {
            move_status[0] = channel;
        }
    }
}
