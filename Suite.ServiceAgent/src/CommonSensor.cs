/*
 * Entity for CommonDBEntities.CommonSensors, tying a sensor to a DeviceId and a DaqId with channel
 * and sensor numbers. Range and Comment are free strings that nothing here parses.
 */
using System;
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class CommonSensor
    {
        public long Id { get; set; }
        public long DeviceId { get; set; }
        public long ChannelNr { get; set; }
        public long SensorNr { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        public string Type { get; set; }
        public string Range { get; set; }
        public string Comment { get; set; }
        public long DaqId { get; set; }
        public string SerialNumber { get; set; }
    }
}
