/*
 * Requests one channel's acceleration and speed; the reply's value at index 1 is what gets read
 * back.
 */
namespace Suite.Device.QuavaRix.Driver
{
    public class SettingsPackage : IPackage
    {
        public float[] get_acceleration = new float[1];
        public float[] get_speed = new float[1];

        public SettingsPackage(int _channel)
        {
	        get_acceleration[0]=_channel;
	        get_speed[0]=_channel;
        }
    }
}
