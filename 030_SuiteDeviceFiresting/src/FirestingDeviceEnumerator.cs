using System.Collections.Generic;
using Suite.Device.Firesting.Wrapper;
using Suite.Device.Interfaces;

namespace Suite.Device.Firesting
{
    /// <summary>
    /// Starts with an empty list of exception messages.
    /// </summary>
    public class FirestingDeviceEnumerator : IDeviceEnumerator
    {
        public FirestingDeviceEnumerator()
        {
            Exceptions = new List<string>();
        }

        public List<string> Exceptions { get; set; }
    }
}
