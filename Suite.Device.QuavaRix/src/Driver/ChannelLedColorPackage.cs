/*
 * Builds the JSON requests that read and set a channel's LED color; Json.NET uses each public
 * field name as the key.
 */
namespace Suite.Device.QuavaRix.Driver
{
    public class ChannelLedColorPackage : IPackage
    {
        public int[] get_RGB = new int[1];
        public ChannelLedColorPackage(int channel)
        {
            get_RGB[0] = channel;
        }
    }

    /// <summary>
    /// Its serialized form lists channel then R, G, B, e.g. channel 2 with R=1, G=0, B=1 gives
    /// {"set_RGB":[2,1,0,1]}.
    /// </summary>
    public class SetChannelLedColorPackage : IPackage
    {
        public int[] set_RGB = new int[4];
        public SetChannelLedColorPackage(int channel,int R,int G,int B)
        {
            set_RGB[0] = channel;
            set_RGB[1] = R;
            set_RGB[2] = G;
            set_RGB[3] = B;
        }
    }
}
