/*
 * Lists measurement units as codes 0 to 43, each with a Description holding its display label.
 * Member names are often not the label, so a display needs the description rather than ToString().
 */
using System.ComponentModel;

namespace Suite.Device.Enums
{
    /// <summary>
    /// Descriptions are display labels with non-ASCII symbols such as µ, °, ₂ and ∆.
    /// </summary>
    public enum SensorUnit
    {
        /// <summary>
        /// NA = 0 is the default, so Sensor.Unit reads NA until it is assigned, while RawUnit
        /// starts as MilliVolt.
        /// </summary>
        [Description("Not available")]
        NA = 0,
        [Description("mg/L")]
        mgl = 1,
        [Description("g/L")]
        gl = 2,
        [Description("µmol/L")]
        umolL = 3,
        [Description("nmol/L")]
        nmol = 4,
        [Description("mmol/L")]
        mmolL = 5,
        /// <summary>
        /// saturation ("% Sat") and Airsaturation ("% air sat.", 18) are distinct codes.
        /// </summary>
        [Description("% Sat")]
        saturation = 6,
        [Description("mmHg")]
        mmHg = 7,
        [Description("RAW")]
        RAW = 8,
        [Description("pH unit")]
        pH = 9,
        [Description("Redox (mV)")]
        Redox = 10,
        [Description("°C")]
        Temperature = 11,
        /// <summary>
        /// ResUnit1 and ResUnit2 state their unit only in the label, S/m and mS/m. Siemens (26) is
        /// labelled mS/cm.
        /// </summary>
        [Description("S/m")]
        ResUnit1 = 12,
        [Description("mS/m")]
        ResUnit2 = 13,
        [Description("a.u.")]
        AU = 14,
        [Description("% O₂")]
        OxygenPercentage = 15,
        [Description("dbar")]
        DBar = 16,
        [Description("mbar")]
        MBar = 17,
        [Description("% air sat.")]
        Airsaturation = 18,
        [Description("N-mg/mL")]
        NitrogenmgPrml = 19,
        [Description("N-mg/L")]
        NitrogenmgPrl = 20,
        [Description("mm")]
        Millimeter = 21,
        [Description("m/s")]
        MeterPerSecond = 22,
        /// <summary>
        /// The Sensor constructor sets RawUnit to this value.
        /// </summary>
        [Description("mV")]
        MilliVolt = 23,
        [Description("°")]
        Degrees = 24,
        /// <summary>
        /// The label pairs ∆ with the Cyrillic letter ф, so a text search for the Greek φ does not
        /// find it.
        /// </summary>
        [Description("∆ф")]
        d_phi = 25,
        [Description("mS/cm")]
        Siemens = 26,
        [Description("kPa")]
        kPa = 27,
        [Description("Pa")]
        Pa = 28,
        [Description("Torr")]
        Torr = 29,
        [Description("bar")]
        Bar = 30,
        [Description("V")]
        Volt = 31,
        [Description("A")]
        A = 32,
        [Description("s")]
        Seconds = 33,
        [Description("ADC")]
        AdcCount = 34,
        /// <summary>
        /// These four units differ from umolL, MBar, Temperature and the like only by the scale
        /// factor written in their labels.
        /// </summary>
        [Description("µmol/L x10")]
        MicroMolPerLiterTimes10 = 35,
        [Description("mbar x100")]
        MillibarAbsolutTimes100 = 36,
        [Description("°C x100")]
        DegreecelsiusTimes100 = 37,
        [Description("PSU x10")]
        PSUTimes10 = 38,
        [Description("ppm")]
        ppm = 39,
        [Description("Ω")]
        Ohm = 40,
        [Description("kΩ")]
        kOhm = 41,
        [Description("Rate")]
        Rate = 42,
        [Description("µg/L")]
        ug_L = 43,
    }
}
