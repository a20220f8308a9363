/*
 * Builds a set_acceleration request; the object array keeps the channel as an integer beside the
 * double value.
 */
namespace Suite.Device.QuavaRix.Driver
{
    public class DefineAccelerationPackage : IPackage
    {
        public object[] set_acceleration = new object[2];

        public DefineAccelerationPackage(double acceleration,int channel)
        {
            // Channel comes first even though the constructor takes it second: (0.5, 3) gives
            // [3,0.5].
            set_acceleration[0] = channel;
            set_acceleration[1] = acceleration;
        }
    }
}
