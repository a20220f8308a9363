/*
 * One stored data point: its id, an optional value, a timestamp and an optional calibration id.
 */
using Suite.Device;

namespace Suite.Module.Calibration.Services
{
    public class TimeStampedDataPoints
    {
        public long id;
        public double? value;
        public long timestamp;
        public long? calibrationId;
    }
}
