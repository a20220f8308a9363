namespace Suite.Device.Events
{
    using System;
    using System.Collections.Generic;
    using Enums;
    using Suite.Device.Sensors;

    /// <summary>
    /// Event arguments class for ChannelsDataChanged event.
    /// </summary>
    public class ChannelsDataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Identifier of the device that produced the data.
        /// </summary>
        public long DeviceUID;
        public IEnumerable<SensorData> SensorsData;
    }
}
