/*
 * Link entity in ExperimentDB tying a sensor to a device within one experiment, all by long keys.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class DeviceSensor
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public long DeviceId { get; set; }
        public long SensorId { get; set; }
    }
}
