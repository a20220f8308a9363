/*
 * Device type codes 0 to 10 with display names; Unrecognized is 0, so a default or unset value
 * reads as Unrecognized, and pH__Redox stands for "pH/Redox".
 */
using System.ComponentModel;

namespace Suite.Device.Enums
{
    public enum BriteZaType
    {
        [Description("Unrecognized")]
        Unrecognized = 0,
        [Description("fx-3")]
        fx_3 = 1,
        [Description("x-5")]
        x_5 = 2,
        [Description("fx-6")]
        fx_6 = 3,
        [Description("H2S")]
        H2S = 4,
        [Description("H2")]
        H2 = 5,
        [Description("pH/Redox")]
        pH__Redox = 6,
        [Description("O2")]
        O2 = 7,
        [Description("N2O")]
        N2O = 8,
        [Description("Opto-f1")]
        Opto_F1 = 9,
        [Description("Opto-f4")]
        Opto_F4 = 10
    }
}
