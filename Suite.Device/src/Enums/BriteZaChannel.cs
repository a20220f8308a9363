/*
 * Channel kinds, mV and pA, each with a display Description.
 */
using System.ComponentModel;

namespace Suite.Device.Enums
{
    public enum BriteZaChannel
    {
        [Description("mV")]
        mV = 0,
        [Description("pA")]
        pA = 1
    }
}
