/*
 * Optode sensor type codes 0x00 to 0x07, each enum name matching its Description with underscores
 * in place of hyphens, so a stored byte maps straight to display text.
 */
using System.ComponentModel;

namespace Suite.Device.Enums
{
    public enum BriteZaOptodeSensorTypes
    {
        [Description("OPTO-MR")]
        OPTO_MR = 0x00,
        [Description("OPTO-50")]
        OPTO_50 = 0x01,
        [Description("OPTO-430")]
        OPTO_430 = 0x02,
        [Description("OPTO-3000")]
        OPTO_3000 = 0x03,
        [Description("FOM-int")]
        FOM_int = 0x04,
        [Description("OPTO-MRFAST")]
        OPTO_MRFAST = 0x05,
        [Description("OPTO-430FAST")]
        OPTO_430FAST = 0x06,
        [Description("OPTO-SPOT")]
        OPTO_SPOT = 0x07
    }
}
