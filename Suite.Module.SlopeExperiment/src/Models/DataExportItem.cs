/*
 * Holds one sensor sample for export: its time, raw and calibrated signal, and slope id.
 */
namespace Suite.Module.SlopeExperiment.Models
{
    public struct DataExportItem
    {
        public double Time { get; set; }
        public double UnCalibratedSensorSignal { get; set; }
        public double CalibratedSensorSignal { get; set; }
        public long SlopeId { get; set; }
    }
}
