/*
 * Public way to replace the current device list, whose setter is internal. Null becomes an empty
 * list, and the input is copied, so later changes to the caller's collection aren't seen.
 */
using System.Collections.Generic;
using Suite.Device.Interfaces;

namespace Suite.Device.Detail
{
    public static class GlobalSetters
    {
        public static void SetCurrentDevices(IEnumerable<IDevice> devices)
        {
            if (devices != null)
            {
                CurrentDeviceHolder.CurrentDevices = new List<IDevice>(devices);
            }
            else
            {
                CurrentDeviceHolder.CurrentDevices = new List<IDevice>();
            }
        }
    }
}
