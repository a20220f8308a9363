/*
 * Probe request carrying only the getdevicename key, with an empty value.
 */
namespace Suite.Device.QuavaRix.Driver
{
    public class DummyDevicePackage : IPackage
    {
        public string getdevicename = "";
    }
}
