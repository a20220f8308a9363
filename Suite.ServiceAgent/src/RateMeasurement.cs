/*
 * Holds one numbered measurement of a sensor in a chamber, bounded by StartTime and EndTime stored
 * as longs.
 */
namespace Suite.ServiceAgent
{
    public class RateMeasurement
    {
        public long Id { get; set; }
        public long SensorId { get; set; }
        public long ChamberId { get; set; }
        public long MeasurementNr { get; set; }
        public long StartTime { get; set; }
        public long EndTime { get; set; }
    }
}
