/*
 * Abstract base for data-acquisition devices that exposes their sensors as a settable sequence.
 */
using System.Collections.Generic;
using Suite.Device.Interfaces;
using Suite.Device.Enums;

namespace Suite.Device
{
    public abstract class DaqDevice : Device
    {
        public abstract IEnumerable<ISensor> Sensors { get; set; }
    }
}
