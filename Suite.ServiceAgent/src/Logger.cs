/*
 * Mirrors the Logger columns that CreateLogger writes, with CreatedDate kept as a long.
 */
namespace Suite.ServiceAgent
{
    public class Logger
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public string Name { get; set; }
        public long CreatedDate { get; set; }
    }
}
