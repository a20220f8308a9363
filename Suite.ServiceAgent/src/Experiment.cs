/*
 * Entity for ExperimentDB.Experiments: a type string, a description and a TimeCreated stored as
 * long.
 */
using Suite.Foundation.Classes;

namespace Suite.ServiceAgent
{
    public class Experiment
    {
        public long Id { get; set; }
        public string ExpType { get; set; }
        public string Description { get; set; }
        public long TimeCreated { get; set; }
    }
}
