/*
 * Holds one sensor's reading at one position and cycle for export, with its raw and calibrated
 * value, standard deviation and motor positions; Time stays null when the stored measurement has
 * no timestamp.
 */
using Suite.Device.Interfaces;

namespace Suite.Module.Profiling.Models
{
    public struct DataExportItem
    {
        public ISensor Sensor { get; set; }
        public string ProfileName { get; set; }
        public double XCalibrated { get; set; }
        public double XUnCalibrated { get; set; }
        public long MotorDepth { get; set; }
        public long MotorXPosition { get; set; }
        public long MotorYPosition { get; set; }
        public double StandardDeviation { get; set; }

        public long Cycle { get; set; }

        public System.DateTime? Time { get; set; }
    }
}
