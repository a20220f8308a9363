/*
 * Defines the configuration contract for the sequencer. A config holds string values addressed by
 * group name and setting name. A schema lists its setting groups, checks a whole config and builds
 * a default one. Each setting checks a single string value. Every check returns the three-level
 * ConfigValidity, so a config can be reported as incomplete as well as valid or invalid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using MivetixClientEnv.LPI.V3_0.Types;
using System.Collections.ObjectModel;

namespace MivetixClientEnv {
    public enum ConfigValidity {
        Valid, Incomplete, Invalid
    }

    public interface IConfig {
        IEnumerable<KeyValuePair<string, string>> Entries {
            get;
        }

        bool Contains(string groupName, string name);

        string Get(string groupName, string name);

        void Set(string groupName, string name, string value);

        /// <summary>
        /// Returns its own IConfig, so a caller can change values through Set on it without calling
        /// Set on the source.
        /// </summary>
        IConfig Clone();
    }

    public interface IConfigSchema {
        ReadOnlyCollection<IConfigSettingGroup> Groups {
            get;
        }

        ConfigValidity Validate(IConfig config);

        IConfig CreateDefaultConfiguration();
    }

    public enum SettingType {
        /// <summary>
        /// Lists the same four members, in the same order, as the wire-side ConfigSettingType.
        /// </summary>
        Enum, String, FileLeaf, Integer, 
    }

    public interface IConfigSetting {
        SettingType Type {
            get;
        }

        string Name {
            get;
        }

        string DefaultValue {
            get;
        }

        string Domain {
            get;
        }

        string FriendlyName {
            get;
        }

        string Description {
            get;
        }


        /// <summary>
        /// Takes the value as a string whatever Type says, so integer and enum values are checked
        /// in text form.
        /// </summary>
        ConfigValidity Validate(string value);
    }

    public interface IConfigEnumSetting : IConfigSetting {
        ReadOnlyCollection<string> Members {
            get;
        }
    }

    public interface IConfigIntegerSetting : IConfigSetting {
        int? MinValue {
            get;
        }

        int? MaxValue {
            get;
        }
    }

    public interface IConfigSettingGroup {
        string Name {
            get;
        }

        ReadOnlyCollection<IConfigSetting> Settings {
            get;
        }
    }
}
