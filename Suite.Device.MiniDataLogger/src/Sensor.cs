/*
 * A logger channel sensor fixed at a sample frequency of 1, registered under "MDL" with a factory
 * that builds one from a channel number.
 */
using Suite.Device.Enums;
using Suite.Device.Sensors;

namespace Suite.Device.MiniDataLogger
{
    internal class Sensor : Sensors.Sensor
    {
        public Sensor(int channelNo)
            : base(channelNo, 0)
        {
            SampleFrequency = 1;
        }

        internal static void RegisterType(ISensorRegistrar registrar)
        {
            LoadTimeFactory factory = (no) => new Sensor(no);
            registrar.Register("MDL", factory, typeof(Sensor));
        }
    }
}
