using Suite.Device;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Helpers;

namespace Suite.Infrastructure.Events
{
    public class EventHandlers
    {
        /// <summary>
        /// Raised when a calibration is applied to a sensor.
        /// </summary>
        public delegate void CalibrationChangedEventHandler(CalibrationsHelper calibrationsHelper, ISensor sensor, ICalibration calibration);
    }
}
