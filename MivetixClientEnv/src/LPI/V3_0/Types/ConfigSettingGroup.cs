using System.Collections.Generic;

namespace MivetixClientEnv.LPI.V3_0.Types
{
    /// <summary>
    /// Class used to send a V3 config setting group.
    /// </summary>
    public class ConfigSettingGroup
    {
        public string name { get; set; }
        /// <summary>
        /// Settings keep this order when converted into a ConfigSettingGroup.
        /// </summary>
        public IList<MivetixClientEnv.LPI.V3_0.Types.ConfigSetting> settings { get; set; }
    }
}
