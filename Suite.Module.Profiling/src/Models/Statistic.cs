/*
 * Holds the results for one zone: Sse, PValue, top and bottom concentration and flux, and
 * IntegratedPod; it has no logic.
 */
namespace Suite.Module.Profiling.Models
{
    public class Statistic
    {
        public int Zone { get; set; }
        public double Sse { get; set; }
        public double PValue { get; set; }
        public double TopConcentration { get; set; }
        public double BottomConcentration { get; set; }
        public double TopFlux { get; set; }
        public double BottomFlux { get; set; }
        public double IntegratedPod { get; set; }
    }
}
