/*
 * Entity for ExperimentDB.Devices, identical to CommonDevice: a name, type and serial number as
 * strings.
 */
using System;
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class Device
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string SerialNumber { get; set; }
    }
}
