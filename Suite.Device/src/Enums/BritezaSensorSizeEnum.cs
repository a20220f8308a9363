/*
 * Sensor size codes with display text; SensorPropertiesHelper casts a size id to this enum for its
 * Description when no sensor.xml is loaded, so no member may be moved, removed or inserted, since
 * each later member counts on from the one before it.
 */
using System.ComponentModel;
namespace Suite.Device.Enums
{
    public enum BritezaSensorSizeEnum
    {
        /// <summary>
        /// _None takes 0 implicitly.
        /// </summary>
        [Description("None")]
        _None,
        [Description("10")]
        _10 = 0x01,
        [Description("15")]
        _15,
        /// <summary>
        /// Set to 5, leaving 3 and 4 undefined; _50 through _200LR then run 6 to 19.
        /// </summary>
        [Description("25")]
        _25 = 5,
        [Description("50")]
        _50,
        [Description("100")]
        _100,
        [Description("200")]
        _200,
        [Description("500")]
        _500,
        [Description("Eddy")]
        eddy,
        [Description("MR")]
        mr,
        [Description("R")]
        _r,
        [Description("500C")]
        _500Cr,
        [Description("N")]
        _N,
        [Description("NP")]
        _NP,
        [Description("NPLR")]
        _NPLR,
        [Description("50LR")]
        _50LR,
        [Description("100LR")]
        _100LR,
        [Description("200LR")]
        _200LR,
        /// <summary>
        /// special lands on 20, the same number as the fitting special (0x14).
        /// </summary>
        [Description("Special")]
        special,
        [Description("500LR")]
        _500LRr,
        [Description("NLR")]
        NLR,
        [Description("MRLR")]
        MRLR,
        /// <summary>
        /// The plain tube series runs from ST_1_4 at 24 to GLASS_8 at 31.
        /// </summary>
        [Description("ST-1/4\"")]
        ST_1_4,
        [Description("ST-1/8\"")]
        ST_1_8,
        [Description("SL-1/4\"")]
        SL_1_4,
        [Description("SL-1/8\"")]
        SL_1_8,
        [Description("PEEK-1/8\"")]
        PEEK_1_8,
        [Description("PEEK-1/16\"")]
        PEEK_1_16,
        [Description("FT-GLASS-6")]
        GLASS_6,
        [Description("FT-GLASS-8")]
        GLASS_8,
        /// <summary>
        /// The X- variants start here at 32 and run to X_FT_GLASS_8 at 49.
        /// </summary>
        [Description("X-50")]
        X_50,
        [Description("X-100")]
        X_100,
        [Description("X-500")]
        X_500,
        [Description("X-100LR")]
        X_100LR,
        [Description("X-500LR")]
        X_500LR,
        [Description("X-MR")]
        X_MR,
        [Description("X-MRLR")]
        X_MRLR,
        [Description("X-N")]
        X_N,
        [Description("X-NP")]
        X_NP,
        [Description("X-NPLR")]
        X_NPLR,
        [Description("X-ST-1/4\"")]
        X_ST_1_4,
        [Description("X-ST-1/8\"")]
        X_ST_1_8,
        [Description("X-SL-1/4\"")]
        X_SL_1_4,
        [Description("X-SL-1/8\"")]
        X_SL_1_8,
        [Description("X-PEEK-1/8\"")]
        X_PEEK_1_8,
        [Description("X-PEEK-1/16\"")]
        X_PEEK_1_16,
        [Description("X-FT-GLASS-6")]
        X_FT_GLASS_6,
        [Description("X-FT-GLASS-8")]
        X_FT_GLASS_8,
        /// <summary>
        /// R_LR to R_HR take 50 to 53.
        /// </summary>
        [Description("R-LR")]
        R_LR,
        [Description("R-SR")]
        R_SR,
        [Description("R-IR")]
        R_IR,
        [Description("R-HR")]
        R_HR,
        /// <summary>
        /// ST_12 is 54 and X_ST_12 is 55, the highest value; members added below continue from 56.
        /// </summary>
        [Description("ST-12")]
        ST_12,
        [Description("X-ST-12")]
        X_ST_12
    }
}
