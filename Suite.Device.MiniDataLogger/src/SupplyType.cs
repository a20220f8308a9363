
/*
 * How a device is powered: battery, DC supply, or NA.
 */
namespace Suite.Device.MiniDataLogger
{
    public enum SupplyType
    {
        NA,
        Battery,
        DC,
    }
}
