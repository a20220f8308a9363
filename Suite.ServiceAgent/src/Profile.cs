/*
 * Holds a named profile with the id in ProfileExperimentId.
 */
namespace Suite.ServiceAgent
{
    public class Profile
    {
        public long Id { get; set; }
        public long ProfileExperimentId { get; set; }
        public string Name { get; set; }
    }
}
