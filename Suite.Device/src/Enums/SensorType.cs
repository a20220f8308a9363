/*
 * Numbers the measured quantities 0 to 46 without gaps and gives each a Description attribute from
 * System.ComponentModel holding its display label. Sensor.Name passes Type.ToString(), the member
 * name, to EnumHelper to fetch that label. So label lookup depends on both the member name and the
 * attribute text.
 */
using System.ComponentModel;

namespace Suite.Device.Enums
{
    /// <summary>
    /// Descriptions feed the default Sensor.Name, so O2 shows as "OX" and Redox as "RD". Changing a
    /// description changes the displayed names.
    /// </summary>
    public enum SensorType
    {
        /// <summary>
        /// None = 0 is the default, so a Sensor whose Type is never set gets the default name
        /// "Sensor N - None".
        /// </summary>
        [Description("None")]
        None = 0,
        /// <summary>
        /// Several labels differ from their member names, for example O2/"OX", StoxRef/"STOX
        /// Reference", GasV/"Gas" and FWPresent/"FW". Showing ToString() instead of the description
        /// prints a different text.
        /// </summary>
        [Description("OX")]
        O2 = 1,
        [Description("H2S")]
        H2S = 2,
        [Description("H2")]
        H2 = 3,
        [Description("N2O")]
        N2O = 4,
        [Description("NO")]
        NO = 5,
        [Description("Potentiometric")]
        Potentiometric = 6,
        [Description("EP")]
        EP_Sensor = 7,
        [Description("pH")]
        pH = 8,
        [Description("RD")]
        Redox = 9,
        [Description("Temperature")]
        Temperature = 10,
        /// <summary>
        /// These three descriptions end in a non-ASCII superscript-style character, so they need a
        /// Unicode-capable display.
        /// </summary>
        [Description("NOX¯")]
        NOX = 11,
        [Description("NO2¯")]
        NO2 = 12,
        [Description("NO3¯")]
        NO3 = 13,
        /// <summary>
        /// Light is the only type for which Sensor's Type setter creates a LightSensorSpecific.
        /// AddToBuffer then passes each stored reading to it.
        /// </summary>
        [Description("Light")]
        Light = 14,
        [Description("Resistivity")]
        Resistivity = 15,
        [Description("Other")]
        Other = 16,
        [Description("Specialized")]
        Specialized = 17,
        [Description("Invalid")]
        Invalid = 18,
        [Description("AUX")]
        AUX = 19,
        [Description("Analog")]
        Analog = 20,
        [Description("Field")]
        Field = 21,
        [Description("Conductivity")]
        Conductivity = 22,
        [Description("Velocity")]
        Velocity = 23,
        [Description("Pressure")]
        Pressure = 24,
        [Description("STOX Reference")]
        StoxRef = 25,
        [Description("SULF")]
        Sulf = 26,
        [Description("CO2")]
        CO2 = 27,
        [Description("Flow")]
        Flow = 28,
        [Description("Diff")]
        Diff = 29,
        /// <summary>
        /// STOX (30) and StoxRef (25) are separate members with separate labels.
        /// </summary>
        [Description("STOX")]
        STOX = 30,
        [Description("Lux light")]
        LuxLight = 31,
        [Description("Reflected light")]
        ReflectedLight = 32,
        [Description("Junction temperature")]
        JunctionTemperature = 33,
        [Description("Probe temperature")]
        ProbeTemperature = 34,
        [Description("Current")]
        Current = 35,
        [Description("Time")]
        Time = 36,
        [Description("Humidity")]
        Humidity = 37,
        [Description("Digital in")]
        DIN = 38,
        [Description("Derived")]
        Derived = 39,
        [Description("Phase angle")]
        PhaseAngle = 40,
        [Description("Salinity")]
        Salinity = 41,
        [Description("Solubility")]
        Solubility = 42,
        [Description("Air")]
        Air = 43,
        [Description("Gas")]
        GasV = 44,
        [Description("Radiation")]
        RadiationCpm = 45,
        [Description("FW")]
        FWPresent = 46,
    }
}
