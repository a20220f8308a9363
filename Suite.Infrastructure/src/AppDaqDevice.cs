using System.Collections.Generic;

using Suite.Device.Interfaces;

namespace Suite.Infrastructure
{
    /// <summary>
    /// Used to store information about the Device associated with one or more Sensors
    /// </summary>
    public class AppDaqDevice
    {
        /// <summary>
        /// The actual Device instance
        /// </summary>
        public IDAQDevice Device { get; set; }
         /// <summary>
        /// The sensors using the Device
        /// </summary>
        public IList<ISensor> Sensors { get; set; }
    }
}
