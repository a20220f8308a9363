/*
 * Holds the process-wide current device list. The internal setter copies the given sequence and
 * stores an empty list for null, so readers never get null.
 */
using System.Collections.Generic;
using Suite.Device.Interfaces;
namespace Suite.Device
{
    public static class CurrentDeviceHolder
    {
        private static IList<IDevice> currentDevices_ = new List<IDevice>();
        public static IEnumerable<IDevice> CurrentDevices
        {
            get
            {
                return currentDevices_;
            }
            internal set
            {
                currentDevices_ = value != null ? new List<IDevice>(value) : new List<IDevice>();
            }
        }
    }
}
