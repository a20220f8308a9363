/*
 * Parameter and Value pair, both strings, held in the CommonDBEntities ExperimentSettings set.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class ExperimentSetting
    {
        public long Id { get; set; }
        public string Parameter { get; set; }
        public string Value { get; set; }
    }
}
