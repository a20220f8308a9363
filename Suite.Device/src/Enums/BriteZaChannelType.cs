/*
 * Numeric channel type codes; pA is 127, mV 254 and None 255.
 */
namespace Suite.Device.Enums
{
    public enum BriteZaChannelType
    {
        O2 = 0,
        H2S = 1,
        H2 = 2,
        N2O = 3,
        pA = 127,
        pH_Redox = 128,
        mV = 254,
        None = 255
    }
}
