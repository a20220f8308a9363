using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Utilities.Helpers;

namespace Suite.Infrastructure.Helpers
{
    /// <summary>
    /// The unit texts of a sensor, as the enum descriptions give them.
    /// </summary>
    public static class SensorsHelper
    {
        public static string GetSensorUnits(ISensor sensor)
        {
            return EnumHelper<SensorUnit>.GetEnumDescription(sensor.Unit);
        }

        public static string GetSensorRawUnits(ISensor sensor)
        {
            return EnumHelper<SensorUnit>.GetEnumDescription(sensor.RawUnit);
        }
    }
}
