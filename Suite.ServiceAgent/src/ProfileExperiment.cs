/*
 * Holds a named profile experiment under an experiment, with TimeCreated as a long.
 */
namespace Suite.ServiceAgent
{
    public class ProfileExperiment
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public long TimeCreated { get; set; }
        public string Name { get; set; }
    }
}
