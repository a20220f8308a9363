/*
 * Extends the two-point calibration with a serial number and adds no behavior.
 */
using Suite.Device;

namespace Suite.Device
{
    public class BriteZaTwoPointCalibration : TwoPointCalibration
    {
        public string SerialNumber { get; set; }
    }
}
