// Stand-in for the Suite.Device.UL driver of the data acquisition boards, which is not in this code
// base: the boards are reached through their vendor's Universal Library, which is not here, so the
// enumerator finds no boards.
using System.Collections.Generic;
using Suite.Device.Interfaces;

namespace Suite.Device.UL
{
    public class UlDeviceEnumerator : IDeviceEnumerator
    {
        public List<string> Exceptions { get; set; } = new List<string>();

        public IEnumerable<ICOMDevice> FindDevices()
        {
            return new List<ICOMDevice>();
        }
    }
}
