/*
 * Power supply type, battery state and battery level of a logger; discovery sets them to NA, NA
 * and 0 because it doesn't query them.
 */
namespace Suite.Device.MiniDataLogger
{
    public struct SupplyInfo
    {
        public SupplyInfo(SupplyType supplyType, BatteryState batteryState, int batteryLevel)
        {
            SupplyType = supplyType;
            BatteryState = batteryState;
            BatteryLevel = batteryLevel;
        }

        public SupplyType SupplyType { get; private set; }

        public BatteryState BatteryState { get; private set; }

        public int BatteryLevel { get; private set; }
    }
}
