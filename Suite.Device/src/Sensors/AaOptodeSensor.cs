/*
 * Common base for the optode sensor types; it passes channel number and limit to Sensor and adds
 * nothing else.
 */
namespace Suite.Device.Sensors
{
    internal class AaOptodeSensor : Sensor
    {
        protected AaOptodeSensor(int channelNumber, double limit)
            : base(channelNumber, limit)
        {
        }
    }
}
