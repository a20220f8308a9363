/*
 * Battery condition values, declared from OK through CallItADay, so their numeric order follows
 * that sequence.
 */
namespace TelvaLio.Services.Power
{
    public enum BatteryState
    {
        OK,
        Low,
        Critical,
        CallItADay
    }
}
