/*
 * Bipolar input ranges whose value is the volt bound times 1000, e.g. ±5 is 5000.
 */
using System.ComponentModel;

namespace Suite.Device.Enums
{
    public enum DeviceRange
    {
        [Description("±1")]
        Bipolar1Volt = 1000,
        [Description("±2")]
        Bipolar2Volt = 2000,
        [Description("±5")]
        Bipolar5Volt = 5000,
        [Description("±10")]
        Bipolar10Volt = 10000
    }
}
