/*
 * Mirrors the Sensor columns that CreateSensor writes, with CalibrationType as a nullable long. It
 * also carries a SerialNumber, which CreateSensor does not set.
 */
using System;

namespace Suite.ServiceAgent
{
    public class Sensor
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
        public string RawUnit { get; set; }
        public string TypeId { get; set; }
        public Nullable<long> CalibrationType { get; set; }
        public string SerialNumber { get; set; }
    }
}
