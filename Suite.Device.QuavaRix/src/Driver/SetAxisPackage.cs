/*
 * Request that assigns an axis text to a channel, sent as [channel, axis].
 */
namespace Suite.Device.QuavaRix.Driver
{
    public class SetAxisPackage : IPackage
    {
        public object[] setaxis = new object[2];
        public SetAxisPackage(string axis, int channel)
        {
            setaxis[0] = channel;
            setaxis[1] = axis;
        }
    }
}
