/*
 * Names the kinds of power supply the Power namespace distinguishes.
 */
namespace TelvaLio.Services.Power
{
    public enum SupplyType
    {
        Battery,
        ExternalBattery,
        ExternalDC,
        Charger
    }
}
