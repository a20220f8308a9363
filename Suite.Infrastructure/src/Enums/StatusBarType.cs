/*
 * Two status bar entries: battery status and charger status.
 */
namespace Suite.Infrastructure.Enums
{
    public enum StatusBarType
    {
        BatteryStatus,
        ChargerStatus
    }
}
