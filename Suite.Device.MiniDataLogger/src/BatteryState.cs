
/*
 * Battery condition values a device can report, including two charging states.
 */
namespace Suite.Device.MiniDataLogger
{
    public enum BatteryState
    {
        NA,
        OK,
        Critical,
        Charging,
        ChargingComplete,
        Low,
    }
}
