/*
 * Extends PointEventArgs with a settable NitrateCalibrationPoint.
 */
using Suite.Device;

namespace Suite.Module.Calibration.Events
{
    public class NitratePointEventArgs : PointEventArgs
    {
        public NitrateCalibrationPoint Point { get; set; }
    }
}
