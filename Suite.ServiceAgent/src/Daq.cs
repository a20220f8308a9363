/*
 * Entity for ExperimentDB.Daqs, keyed by Id with a DeviceId and a Locator string.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class Daq
    {
        public long DeviceId { get; set; }
        public long Id { get; set; }
        public string Locator { get; set; }
    }
}
