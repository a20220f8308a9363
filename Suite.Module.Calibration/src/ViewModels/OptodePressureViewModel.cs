/*
 * Holds a name, a calibration type and a target device for optode pressure calibration as plain
 * auto-properties that raise no change notification.
 */
using Suite.Device.Interfaces;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;

namespace Suite.Module.Calibration.ViewModels
{
    public class OptodePressureViewModel : ViewModelBase, ICalibrationViewModel
    {
        public string Name { get; set; }

        public enum CalibrationTypes
        {
            Sensor,
            External, 
            Manual
        }
        /// <summary>
        /// Defaults to Sensor, the first enum member, until set.
        /// </summary>
        public CalibrationTypes CalibrationType { get; set; }

        public IDevice Device { get; set; }
        
        public OptodePressureViewModel() {

        }
    }
}
