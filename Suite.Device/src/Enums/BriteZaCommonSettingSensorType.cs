/*
 * Lists the sensor kinds as fixed codes 0 to 13 with no gaps.
 */
namespace Suite.Device.Enums
{
    /// <summary>
    /// The default value is not_present (0).
    /// </summary>
    public enum BriteZaCommonSettingSensorType
    {
        not_present = 0,
        electrochemical = 1,
        optode = 2,
        temperature = 3,
        pressure = 4,
        analogin = 5,
        digitalin = 6,
        /// <summary>
        /// Member names mix lower, Pascal and upper case, so their ToString() output differs in
        /// style.
        /// </summary>
        Conductivity = 7,
        LightFlash = 8,
        NO3 = 9,
        SALINITY = 10,
        CUSTOM = 11,
        EhOrpSensor = 12,
        PIVOTAS = 13
    }
}
