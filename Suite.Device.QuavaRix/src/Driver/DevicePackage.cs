namespace Suite.Device.QuavaRix.Driver
{
    /// <summary>
    /// The package holds the properties of a device like a name, version, serial, etc.
    /// </summary>
    public class DevicePackage : IPackage
    {
        public string getdevicename = "";

        public string getserial = "";
        /// <summary>
        /// Empty on request; the reply must carry at least three numbers in each version array.
        /// </summary>
        public int[] gethwversion = { };
        public int[] getfwversion = { };
        public float[] getchannelcount = { };
        public int[] getaxis = { 1 };
    }
}
