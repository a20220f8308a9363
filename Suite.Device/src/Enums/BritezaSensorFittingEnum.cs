/*
 * Sensor fitting codes with display text; SensorPropertiesHelper casts a fitting id to this enum
 * for its Description when no sensor.xml is loaded, so each numeric value must stay fixed.
 */
using System.ComponentModel;

namespace Suite.Device.Enums
{
    public enum BritezaSensorFittingEnum
    {
        [Description(" ")]
        none = 0x00,
        [Description("MR")]
        mr,
        [Description("N")]
        n,
        /// <summary>
        /// Jumps to 5, leaving 3 and 4 undefined; lr through fast then follow as 6 to 17.
        /// </summary>
        [Description("NP")]
        np = 0x05,
        [Description("LR")]
        lr,
        [Description("NLR")]
        nlr,
        [Description("NPLR")]
        nplr,
        [Description("Protection cap")]
        protection_cap,
        [Description("Sensor casing with M20 thread")]
        sensor_casing_m20_thread,
        [Description("Flowcell, Glass")]
        flowcell_glass,
        [Description("Flowcell, Steel (to 10 bar)")]
        flowcell_Steel,
        [Description("Flowcell, Biosensor")]
        flowcell_biosensor,
        [Description("Pressure Compensation (to 600 bar)")]
        pressure_compensation,
        [Description("Sensor guide for MicroRespiration")]
        sensor_guide_microrespiration,
        [Description("T-piece")]
        t_piece,
        [Description("fast")]
        fast,
        /// <summary>
        /// 0x14 is 20, leaving 18 and 19 undefined.
        /// </summary>
        [Description("Special")]
        special = 0x14
    }
}
