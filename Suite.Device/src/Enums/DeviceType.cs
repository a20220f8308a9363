/*
 * Maps device kinds to integer codes in groups with wide gaps between them. A cast from an
 * unlisted integer gives an unnamed value instead of failing.
 */
namespace Suite.Device.Enums
{
    /// <summary>
    /// Values are explicit and not in declaration order (Oxymeter = 11 follows ADC816 = 18).
    /// Renumbering changes any stored int.
    /// </summary>
    public enum DeviceType
    {
        Unknown = 0,
        FireSting = 1,
        Motor = 2,
        ADC216 = 12,
        ADC416 = 14,
        ADC816 = 18,
        Oxymeter = 11,
        pHmeter = 21,
        /// <summary>
        /// ADC116 = 31 is also out of order, declared between pHmeter = 21 and NOmeter = 22.
        /// </summary>
        ADC116 = 31,
        NOmeter = 22,
        N2Ometer = 23,
        H2meter = 24,
        Special = 25,
        OxyM4 = 40,
        OxyM8 = 41,
        pAM4 = 42,
        pAM8 = 43,
        pHM4 = 44,
        pHM8 = 45,
        Multimeter = 50,
        Monometer = 51,
        FieldMultimeter = 52,
        MiniDataLogger = 53,
        MicroCYRANA6 = 54,
        MicroCYRANA4 = 55,
        FireStingDeviceV2 = 60,
        BriteZa = 70,
        BriteZaMultimeter = 71,
        /// <summary>
        /// Codes from 100 upward form a block after BriteZaMultimeter = 71, and 72 to 99 are
        /// unused.
        /// </summary>
        Dummy = 100,
        Ndis = 101,
        NdisSensor = 102,
        GasInterface = 103,
        TemperatureDiffInterface = 104,
        GeigerCounterInterface = 105,
        FW = 106,
        FW_USB = 107,
        FW_Iolite = 108
    }
}
