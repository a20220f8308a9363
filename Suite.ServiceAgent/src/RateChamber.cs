/*
 * Holds a chamber within an experiment, with a name, a Volume and a ChamberNr typed as double.
 */
namespace Suite.ServiceAgent
{
    public class RateChamber
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public double ChamberNr { get; set; }
        public string Name { get; set; }
        public long Volume { get; set; }
    }
}
