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
