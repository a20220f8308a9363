/*
 * Holds start and end bounds for the position, zero and measure ranges of one sensor in an
 * experiment.
 */
namespace Suite.ServiceAgent
{
    public class StoxAnalysisSetting
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public long StartPosition { get; set; }
        public long EndPosition { get; set; }
        public long StartZero { get; set; }
        public long EndZero { get; set; }
        public long StartMeasure { get; set; }
        public long EndMeasure { get; set; }
        public long SensorId { get; set; }
    }
}
