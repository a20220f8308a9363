/*
 * Holds a name, a calibration type and a sensor for optode temperature calibration; setting these
 * auto-properties raises no change notification.
 */
using Suite.Device.Interfaces;
using Suite.Infrastructure.ViewModels;

namespace Suite.Module.Calibration.ViewModels
{
    public class OptodeTemperatureViewModel : ViewModelBase, ICalibrationViewModel
    {
        public string Name { get; set; }

        public enum CalibrationTypes
        {
            Sensor,
            External,
            Manual
        }
        /// <summary>
        /// Starts as Sensor, the enum's zero value.
        /// </summary>
        public CalibrationTypes CalibrationType { get; set; }

        public ISensor Sensor  { get; set; }

        public OptodeTemperatureViewModel()
        {

        }

    }
}
