/*
 * Maps a device locator and sensor type to a type identifier string.
 */
using Suite.Device.Enums;

namespace Suite.Device.FieldMultimeter.Import.EC
{
    internal delegate string TypeIdProvider(string locator, SensorType type);
}
