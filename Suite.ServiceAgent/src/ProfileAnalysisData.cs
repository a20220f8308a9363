/*
 * Holds one analysis value for a sensor at a depth and cycle: calibrated and uncalibrated data
 * with a standard deviation, the X and Y motor positions and an optional Timestamp. It is keyed to
 * its settings by ProfileAnalysisSettingsId.
 */
using System;

namespace Suite.ServiceAgent
{
    public class ProfileAnalysisData
    {
        public long Id { get; set; }
        public long ProfileAnalysisSettingsId { get; set; }
        public double DataCalibrated { get; set; }
        public double DataUncalibrated { get; set; }
        public long Depth { get; set; }
        public double Standard_deviation { get; set; }
        public long Cycle { get; set; }
        public long SensorId { get; set; }
        public long MotorXPosition { get; set; }
        public long MotorYPosition { get; set; }
        public Nullable<long> Timestamp { get; set; }
    }
}
