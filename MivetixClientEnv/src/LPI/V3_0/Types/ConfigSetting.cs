namespace MivetixClientEnv.LPI.V3_0.Types
{
    /// <summary>
    /// Class used to send a V3 config setting.
    /// </summary>

    public class ConfigSetting
    {
        public ConfigSettingType type { get; set; }
        public string name { get; set; }
        public string friendlyName { get; set; }
        /// <summary>
        /// Connection turns an empty friendlyName or description into null.
        /// </summary>
        public string description { get; set; }
        public string defaultValue { get; set; }
        /// <summary>
        /// Passed on only for Integer and Enum settings.
        /// </summary>
        public string domain { get; set; }
    }
}
