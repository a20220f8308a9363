/*
 * Holds the metrics of a logging session: start and end times, rate, length and a list of
 * per-sensor entries. Each entry ties a sensor id and frequency to a logger, a length and a count
 * of samples to display. Copies of the struct share one list.
 */
using System;
using System.Collections.Generic;

namespace Suite.Module.DataLogger.Services
{
    public struct SessionMetrics
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public long Rate { get; set; }
        public long Length { get; set; }
        public List<SessionSensorFrequencies> SensorFrequencies { get; set; }
    }

    public class SessionSensorFrequencies
    {
        public int SensorId {get; set;}

        public int SensorFrequency {get; set;}

        public long LoggerId { get; set; }

        public long SensorLength { get; set; }

        public long SamplesToDisplay { get; set; }
    }
}
