/*
 * Builds a set_speed request laid out as [channel, value], channel kept as an integer.
 */
namespace Suite.Device.QuavaRix.Driver
{
    public class DefineVelocityPackage : IPackage
    {
        public object[] set_speed = new object[2];

        public DefineVelocityPackage(double acceleration, int channel)
        {
            set_speed[0] = channel;
            set_speed[1] = acceleration;
        }
    }
}
