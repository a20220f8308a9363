/*
 * Declares the delegates and the event-argument class the duplex service library uses. These cover
 * an enumerate signal, host events that carry a message with a timestamp, and a fetch returning
 * IDAQDevice instances.
 */
using System;
using System.Collections.Generic;

using Suite.Device.Interfaces;

namespace Suite.Device.BriteZa.BriteZaDuplexServiceLibrary

{
    // delegate that would get called
    public delegate void DeviceEnumerateEventHandler();

    public delegate void DeviceHostEventHandler(object sender, DeviceHostEventArgs e);

    public delegate IEnumerable<IDAQDevice> DeviceHostFetchDevicesHandler();

    public class DeviceHostEventArgs
    {
        public double LatestValues { get; set; }
        public string Message { get; set; }

        public DateTime Date { get; set; }

        public DeviceHostEventArgs(string msg, DateTime datetime)
        {
            Message = msg;
            Date = datetime;
        }
    }
}
