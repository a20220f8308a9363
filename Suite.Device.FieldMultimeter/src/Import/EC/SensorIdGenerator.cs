/*
 * Supplies a fresh integer per sensor; Transformer calls it once per channel.
 */
namespace Suite.Device.FieldMultimeter.Import.EC
{
    internal delegate int SensorIdGenerator();
}
