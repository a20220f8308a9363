/*
 * Holds the setting groups that define a configuration, checks an IConfig against them and builds
 * a config filled with defaults. Validate walks each group's settings in order and looks each one
 * up by group name and setting name. A missing setting or an Invalid value ends the walk as
 * Invalid. An Incomplete value is remembered, but the walk continues.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MivetixClientEnv
{

    public class ConfigSchema : IConfigSchema
    {
        private ReadOnlyCollection<IConfigSettingGroup> groups;

        public ConfigSchema(IList<IConfigSettingGroup> groups)
        {
            // ReadOnlyCollection wraps the caller's list rather than copying it, so later changes
            // to that list show through Groups.
            this.groups = new ReadOnlyCollection<IConfigSettingGroup>(groups);
        }

        public ReadOnlyCollection<IConfigSettingGroup> Groups { get { return groups; } }

        public ConfigValidity Validate(IConfig config)
        {
            ConfigValidity validity = ConfigValidity.Valid;

            foreach (IConfigSettingGroup settingGroup in groups)
            {
                // Lets an Invalid set by the inner loop's break also skip the remaining groups.
                if (validity == ConfigValidity.Invalid)
                {
                    break;
                }

                foreach (IConfigSetting setting in settingGroup.Settings)
                {
                    if (!config.Contains(settingGroup.Name, setting.Name))
                    {
                        validity = ConfigValidity.Invalid;
                        break;
                    }
                    else
                    {
                        string value = config.Get(settingGroup.Name, setting.Name);
                        ConfigValidity tempValidity = setting.Validate(value);
                        if (tempValidity == ConfigValidity.Invalid)
                        {
                            validity = ConfigValidity.Invalid;
                            break;
                        }
                        else if (tempValidity == ConfigValidity.Incomplete)
                        {
                            // Incomplete can never replace Invalid, because Invalid breaks out
                            // first. A schema holding one blank integer and one bad enum therefore
                            // ends Invalid whatever their order.
                            validity = ConfigValidity.Incomplete;
                        }
                    }
                }
            }

            return validity;
        }

        public IConfig CreateDefaultConfiguration()
        {
            IConfig defaultConfig = new Config();
            foreach (IConfigSettingGroup settingGroup in groups)
            {
                foreach (IConfigSetting setting in settingGroup.Settings)
                {
                    // Set throws for group or setting names with non-alphanumeric characters, and
                    // a repeated name overwrites the earlier default.
                    defaultConfig.Set(settingGroup.Name, setting.Name, setting.DefaultValue);
                }
            }
            return defaultConfig;
        }

        private ConfigSchema()
        {
            groups = new ReadOnlyCollection<IConfigSettingGroup>(new List<IConfigSettingGroup>());
        }

        /// <summary>
        /// Shared schema with no groups, for which Validate returns Valid and the default
        /// configuration is empty.
        /// </summary>
        public static readonly ConfigSchema Empty = new ConfigSchema();
    }

}
