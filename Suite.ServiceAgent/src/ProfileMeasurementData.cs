/*
 * Has the same value fields as ProfileAnalysisData but is keyed to a profile by ProfileId instead
 * of to analysis settings. The fields are calibrated and uncalibrated data, standard deviation,
 * depth, cycle, sensor, motor positions and an optional Timestamp.
 */
using System;

namespace Suite.ServiceAgent
{
    public class ProfileMeasurementData
    {
        public long Id { get; set; }
        public long ProfileId { get; set; }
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
