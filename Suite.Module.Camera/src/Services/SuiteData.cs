/*
 * Carries the readings GetSuiteData chooses, one SensorData per sensor.
 */
using System;
using System.Collections.Generic;

namespace Suite.Module.Camera.Services
{
    public class SuiteData
    {
        public IList<SensorData> SensorDatas { get; set; }

        public struct SensorData
        {
            /// <summary>
            /// Filled only from profiling data; logger readings leave these three null.
            /// </summary>
            public long? MotorXPosition;
            public long? MotorYPosition;
            public long? Depth;
            public string Name;
            public double? RawSensorSignal; 
            public double? CalibratedSensorSignal;
            public DateTime Time;
        }
    }
}
