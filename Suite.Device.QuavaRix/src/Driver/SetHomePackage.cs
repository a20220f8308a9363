/*
 * Request that sets the home point of one channel, stored as a double.
 */
namespace Suite.Device.QuavaRix.Driver
{
    public class SetHomePackage : IPackage
    {
        public double[] set_home = new double[1];
        public SetHomePackage(int channel)
        {
            set_home[0] = channel;
        }
    }
}
