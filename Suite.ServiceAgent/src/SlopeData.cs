/*
 * Holds one sample under a slope: a time with its light signal and sensor signal, all as doubles.
 */
namespace Suite.ServiceAgent
{
    public class SlopeData
    {
        public long Id { get; set; }
        public long SlopeId { get; set; }
        public double Time { get; set; }
        public double LightSignal { get; set; }
        public double SensorSignal { get; set; }
    }
}
