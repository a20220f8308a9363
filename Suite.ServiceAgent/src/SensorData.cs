/*
 * Mirrors a SensorData row written by CreateSensorData: the two blobs, the time settings and the
 * sample type. TimeBase and SampleRate are nullable even though that method writes 0 for a
 * non-zero TimeType.
 */
using System;

namespace Suite.ServiceAgent
{
    public class SensorData
    {
        public long SensorId { get; set; }
        public long LoggerId { get; set; }
        public long TimeType { get; set; }
        public Nullable<long> TimeBase { get; set; }      
        public Nullable<long> SampleRate { get; set; }
        public long SampleType { get; set; }
        public long DataVersion { get; set; }
        public byte[] DataRaw { get; set; }
        public byte[] DataCalibrated { get; set; }
        public long Id { get; set; }
    }
}
