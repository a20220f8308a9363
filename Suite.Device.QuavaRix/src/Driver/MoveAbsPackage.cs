namespace Suite.Device.QuavaRix.Driver
{
    #region action package 

    /// <summary>
    /// The MoveAbsPackage it is used to execute a move to a absolute positon
    /// </summary>
    public class MoveAbsPackage : IPackage
    {
        public double[] move_abs = new double[2];

        /// <summary>
        /// Element 0 holds the channel and element 1 the absolute target.
        /// </summary>
        public MoveAbsPackage(double length,int channel)
        {
            move_abs[0] = channel;
            move_abs[1] = length;
        }
    }
    #endregion
}
