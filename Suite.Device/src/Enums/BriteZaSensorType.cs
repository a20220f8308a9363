/*
 * Gives each sensor kind a fixed numeric code. The codes have gaps, so an integer cast to this
 * enum may match no member and still be accepted.
 */
namespace Suite.Device.Enums
{
    /// <summary>
    /// The pA entries sit at 0x7E and 0x7F, mV entries from 0x80, and None is 0xFF.
    /// </summary>
    public enum BriteZaSensorType
    {
        O2_Microsensor = 0,
        H2S_Microsensor = 1,
        H2_Microsensor = 2,
        N2O = 3,
        NO = 4,
        STOX = 5,
        FLOW = 6,
        DIFF = 7,
        SULF = 8,
        CO2 = 9,
        /// <summary>
        /// Codes jump from 9 to 0x10 (16), so 10 through 15 name no member.
        /// </summary>
        ELECTROCHEMICAL_NOSE = 0x10,
        ELECTROCHEMICAL_AMMONIUM = 0x11,
        UNKNOWN_SENSOR = 0x12,
        OPTODE_TEMPERATURE = 0x13,
        /// <summary>
        /// NONE (0x14) and None (0xFF) differ only in letter case but carry different codes.
        /// </summary>
        NONE = 0x14,
        TEMPERATURE = 0x15,
        PRESSURE = 0x16,
        PAR = 0x17,
        SALINITY_SOLUBILITY = 0x18,
        OXYGEN_SOLUBILITY = 0x19,
        DISABLED = 0x1A,
        CHLOROPHYLL = 0x1B,
        Multi = 0x1C,
        GenericSensor_GenericChemicalSensor = 0x1D,
        Test_pA = 0x7E,
        Specialized_sensors_pA = 0x7F,
        pH_Microelectrode = 0x80,
        Redox_Microelectrode = 0x81,
        EP_Sensor = 0x82,
        NO3 = 0x83,
        Specialized_sensors_mV = 0xFE,
        None = 0xFF
    }
}
