/*
 * Pre-amplifier ranges 1 to 4; two, three and four take 2, 3 and 4 implicitly.
 */
using System.ComponentModel;

namespace Suite.Device.Enums
{
    public enum BritezaPreAmpRange
    {
        [Description("1pA=10mV")]
        one = 1,
        [Description("1pA=1mV")]
        two,
        [Description("1pA=0.1mV")]
        three,
        [Description("1pA=0.01mV")]
        four,
    }
}
