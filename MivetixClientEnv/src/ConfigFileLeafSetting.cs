/*
 * String setting for a single file name. Validate rejects any value containing a path separator, a
 * colon, or one of the characters * ? < > |, and accepts everything else, including an empty
 * string.
 */
using System.Linq;

namespace MivetixClientEnv
{

    public class ConfigFileLeafSetting : ConfigStringSetting
    {
        private static readonly char[] invalidChars = { '\\', '/', ':', '*', '?', '<', '>', '|' };

        public ConfigFileLeafSetting(string name, string defaultValue, string friendlyName, string description)
            : base(name, defaultValue, friendlyName, description)
        {
        }

        public override SettingType Type => SettingType.FileLeaf;

        public override ConfigValidity Validate(string value)
        {
            ConfigValidity validity = ConfigValidity.Valid;
            for (int i = 0; i < value.Length; i++)
            {
                // Stops at the first forbidden character, so "logs/a.txt" becomes Invalid at the
                // '/'.
                if (invalidChars.Contains(value[i]))
                {
                    validity = ConfigValidity.Invalid;
                    break;
                }
            }
            return validity;
        }
    }

}
