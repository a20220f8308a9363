/*
 * Request carrying only the getserial key, with an empty value.
 */
namespace Suite.Device.QuavaRix.Driver
{
    public class SerialPackage : IPackage
    {
        public string getserial = "";
    }
}
