using System;
using System.Collections.Generic;
using Suite.Device.Interfaces;

namespace Suite.Infrastructure.Events
{
    /// <summary>
    /// The devices found by a scan: DAQ devices for AllDaqDevicesChanged, motors for
    /// MotorDevicesChanged.
    /// </summary>
    public class DevicesChangedEventArgs : EventArgs
    {
        public IEnumerable<ICOMDevice> Devices { get; set; }
    }

    /// <summary>
    /// The sensor a user has just selected.
    /// </summary>
    public class SingleSensorSelectedEventArgs : EventArgs
    {
        public ISensor Sensor { get; set; }
    }
}
