/*
 * Entity for CommonDBEntities.CommonDevices, with the same four properties as Device; name, type
 * and serial number are strings.
 */
using System;
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class CommonDevice
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string SerialNumber { get; set; }
    }
}
