/*
 * Link entity in ExperimentDB joining an ExperimentId to a DeviceId.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class ExperimentDevice
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public long DeviceId { get; set; }
    }
}
