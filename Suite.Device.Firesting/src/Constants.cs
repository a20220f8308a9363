/*
 * Re-exports three temperature and pressure constants from the FirestingV2 wrapper under the same
 * names for this namespace's code.
 */
using Suite.Device.FirestingV2.Wrapper;

namespace Suite.Device.Firesting
{
    internal class Constants
    {
        /// <summary>
        /// The full qualification is required because, inside this class, a bare Constants would
        /// resolve to this class itself.
        /// </summary>
        public static readonly int TEMPERATURE_EXTERNAL = Suite.Device.FirestingV2.Wrapper.Constants.TEMPERATURE_EXTERNAL;
        public static readonly int TEMPERATURE_INTERNAL = Suite.Device.FirestingV2.Wrapper.Constants.TEMPERATURE_INTERNAL;
        public static readonly int PRESSURE_INTERNAL = Suite.Device.FirestingV2.Wrapper.Constants.PRESSURE_INTERNAL;
    }
}
