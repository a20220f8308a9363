using Suite.Device.Sensors;

namespace Suite.Device.Firesting
{
    /// <summary>
    /// Re-exports the wrapper's temperature and pressure source codes so device setup can name them
    /// here.
    /// </summary>
    class Constants
    {
        public static readonly int TEMPERATURE_EXTERNAL = Suite.Device.Firesting.Wrapper.Constants.TEMPERATURE_EXTERNAL;
        public static readonly int TEMPERATURE_INTERNAL = Suite.Device.Firesting.Wrapper.Constants.TEMPERATURE_INTERNAL;
        public static readonly int PRESSURE_INTERNAL = Suite.Device.Firesting.Wrapper.Constants.PRESSURE_INTERNAL;
    }
}
