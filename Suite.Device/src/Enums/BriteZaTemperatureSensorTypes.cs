using System.ComponentModel;

namespace Suite.Device.Enums
{
    /// <summary>
    /// None is 0x63 (99), not 0xFF as in other BriteZa enums.
    /// </summary>
    public enum BriteZaTemperatureSensorTypes
    {
        [Description("TP-Sensor")]
        TP_Sensor = 0x00,
        [Description("TEMP-BRITEZA")]
        Temp_BriteZa = 0x01,
        [Description("None")]
        None = 0x63
    }
}
