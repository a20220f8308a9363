/*
 * Holds a slope record that ties a sensor, a light sensor and a motor position to an experiment,
 * with an optional TimeCreated.
 */
using System;

namespace Suite.ServiceAgent
{
    public class Slope
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        public long SensorId { get; set; }
        public long MotorPositionId { get; set; }
        public Nullable<long> TimeCreated { get; set; }
        public long LightSensorId { get; set; }
    }
}
