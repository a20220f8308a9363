/*
 * Describes an enumerated setting whose allowed values come from a colon-separated domain, so
 * "Low:Medium:High" gives three members. Validate returns Incomplete for blank input, Valid for an
 * exact member and Invalid otherwise.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace MivetixClientEnv
{

    public class ConfigEnumSetting : IConfigEnumSetting
    {

        public ConfigEnumSetting(string name, string defaultValue, string domain, string friendlyName, string description)
        {
            Name = name;
            DefaultValue = defaultValue;

            IList<string> list = new List<string>();
            // Split keeps empty parts, so an empty domain yields one empty member and "A::B"
            // yields "A", "" and "B".
            list = domain.Split(':');
            Members = new ReadOnlyCollection<string>(list);

            Domain = domain;
            FriendlyName = friendlyName;
            Description = description;
        }

        public SettingType Type => SettingType.Enum;

        public string Name { get; private set; }

        public string DefaultValue { get; private set; }

        public string Domain { get; private set; }

        public string FriendlyName { get; private set; }

        public string Description { get; private set; }

        public ReadOnlyCollection<string> Members { get; private set; }

        public ConfigValidity Validate(string value)
        {
            ConfigValidity validity;
            // Blank or whitespace-only input counts as Incomplete, and a null value throws on
            // Trim.
            if (!value.Trim().Equals(""))
            {
                validity = ConfigValidity.Invalid;
                foreach (string item in Members)
                {
                    // The comparison is ordinal and case-sensitive on the untrimmed value, so "
                    // High" and "high" both stay Invalid.
                    if (item.Equals(value))
                    {
                        validity = ConfigValidity.Valid;
                    }
                }
            }
            else
            {
                validity = ConfigValidity.Incomplete;
            }

            return validity;
        }
    }

}
