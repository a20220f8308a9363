/*
 * Named, read-only list of settings that ConfigSchema treats as one group; the name becomes the
 * first part of each configuration key.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MivetixClientEnv
{

    public class ConfigSettingGroup : IConfigSettingGroup
    {
        private string name;
        private ReadOnlyCollection<IConfigSetting> settings;

        public ConfigSettingGroup(string name, IList<IConfigSetting> settings)
        {
            this.name = name;
            // Wraps the caller's list without copying it.
            this.settings = new ReadOnlyCollection<IConfigSetting>(settings);
        }

        public string Name { get { return name; } }

        public ReadOnlyCollection<IConfigSetting> Settings { get { return settings; } }
    }

}
