/*
 * Free-text setting that accepts any value and has no domain. Its virtual Type and Validate are
 * what ConfigFileLeafSetting overrides to add file-name checks.
 */
namespace MivetixClientEnv
{

    public class ConfigStringSetting : IConfigSetting
    {
        public ConfigStringSetting(string name, string defaultValue, string friendlyName, string description)
        {
            this.Name = name;
            this.DefaultValue = defaultValue;
            this.FriendlyName = friendlyName;
            this.Description = description;
        }

        public virtual SettingType Type => SettingType.String;

        public string Name { get; private set; }

        public string DefaultValue { get; private set; }

        public string Domain { get { return string.Empty; } }

        public string FriendlyName { get; private set; }

        public string Description { get; private set; }

        public virtual ConfigValidity Validate(string value)
        {
            // Even null or empty input counts as Valid, so a plain string setting never makes a
            // schema Incomplete.
            return ConfigValidity.Valid;
        }
    }

}
