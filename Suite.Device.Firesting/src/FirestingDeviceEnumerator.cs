/*
 * Discovers meters through the FirestingV2 wrapper's enumerator and turns each entry found into a
 * FirestingDevice, whose construction already configures every channel; the Exceptions list starts
 * empty and FindDevices adds nothing to it.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Firesting.Wrapper;
using Suite.Device.Interfaces;

namespace Suite.Device.Firesting
{
    public class FirestingDeviceEnumerator : IDeviceEnumerator
    {
        public FirestingDeviceEnumerator()
        {
            Exceptions = new List<string>();
        }

        /// <summary>
        /// One FirestingDevice per port of a first-generation meter.
        /// </summary>
        public IEnumerable<ICOMDevice> FindDevices()
        {
            var enumerator = new FirestingV2.Wrapper.DeviceEnumerator();
            enumerator.Enumerate(true);
            return enumerator.Devices.Select(d => (ICOMDevice)new FirestingDevice(new Wrapper.Device(d))).ToList();
        }

        public List<string> Exceptions { get; set; }
    }
}
