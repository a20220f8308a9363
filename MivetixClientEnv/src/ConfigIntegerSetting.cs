/*
 * Integer setting with optional bounds taken from a "min:max" domain. Validate returns Incomplete
 * for blank input, Invalid for a non-integer or a value outside a set bound, and Valid otherwise.
 */
namespace MivetixClientEnv
{

    public class ConfigIntegerSetting : IConfigIntegerSetting
    {
        public ConfigIntegerSetting(
            string name,
            string defaultValue,
            string domain,
            string friendlyName,
            string description)
        {
            Name = name;
            DefaultValue = defaultValue;

            // Only the first colon splits the domain. "1:2:3" gives minimum "1" and maximum "2:3",
            // which fails to parse and so leaves no upper bound. A domain without a colon sets
            // neither bound.
            int split = domain.IndexOf(':');
            if (split != -1)
            {
                string minimum = domain.Substring(0, split);
                string maximum = domain.Substring(split + 1);

                int intMinimum;
                // An empty or unparseable side leaves that bound null, meaning no limit, so ":10"
                // sets only MaxValue = 10.
                if (int.TryParse(minimum, out intMinimum))
                {
                    MinValue = intMinimum;
                }
                else
                {
                    minimum = string.Empty;
                }

                int intMaximum;
                if (int.TryParse(maximum, out intMaximum))
                {
                    MaxValue = intMaximum;
                }
                else
                {
                    maximum = string.Empty;
                }

                Domain = intMinimum + ":" + maximum;
            }
            else
            {
                Domain = string.Empty;
            }

            Domain = domain;
            FriendlyName = friendlyName;
            Description = description;
        }

        public SettingType Type => SettingType.Integer;

        public string Name { get; private set; }

        public string DefaultValue { get; private set; }

        public string Domain { get; private set; }

        public string FriendlyName { get; private set; }

        public string Description { get; private set; }

        public ConfigValidity Validate(string value)
        {
            ConfigValidity validity = ConfigValidity.Valid;
            if (!value.Trim().Equals(""))
            {
                int intValue;
                // int.TryParse with default styles accepts a leading sign and surrounding
                // whitespace, so " 5 " parses. "5.0" or a value beyond the int range is Invalid.
                if (int.TryParse(value, out intValue))
                {
                    // Both bounds are checked independently and are inclusive. With domain "1:10",
                    // "10" is Valid while "11" and "0" are Invalid.
                    if (MaxValue.HasValue)
                    {
                        if (intValue > MaxValue.Value)
                        {
                            validity = ConfigValidity.Invalid;
                        }
                    }

                    if (MinValue.HasValue)
                    {
                        if (intValue < MinValue.Value)
                        {
                            validity = ConfigValidity.Invalid;
                        }
                    }
                }
                else
                {
                    validity = ConfigValidity.Invalid;
                }
            }
            else
            {
                validity = ConfigValidity.Incomplete;
            }
            return validity;
        }

        /// <summary>
        /// Null when the domain gave no parseable lower bound.
        /// </summary>
        public int? MinValue { get; private set; }

        public int? MaxValue { get; private set; }
    }

}
