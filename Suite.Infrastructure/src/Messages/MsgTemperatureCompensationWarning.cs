/*
 * Data holder for a temperature-compensation warning, carrying process temperature, calibration
 * value, sensor and device identification, and a flag for whether to show it.
 */
namespace Suite.Infrastructure.Messages
{
    public class MsgTemperatureCompensationWarning
    {
        /// <summary>
        /// Fills in the readings and names but leaves DisplayWarning false, so a caller that wants
        /// the warning shown must set the flag separately.
        /// </summary>
        public MsgTemperatureCompensationWarning(double _processTemperature, double _calibrationValue, string _sensorName, string _sensorSerialNumber,
            string _deviceName, string _deviceSerialNumber)
        {
            this.ProcessTemperature = _processTemperature;
            this.CalibrationValue = _calibrationValue;
            this.SensorName = _sensorName;
            this.SensorSerialNumber = _sensorSerialNumber;
            this.DeviceName = _deviceName;
            this.DeviceSerialNumber = _deviceSerialNumber;
        }

        public MsgTemperatureCompensationWarning()
        {
        }


        /// <summary>
        /// Sets only the flag; numeric values stay 0 and the name strings stay null.
        /// </summary>
        public MsgTemperatureCompensationWarning(bool displayWarning )
        {
            this.DisplayWarning = displayWarning;
        }

        public bool DisplayWarning { get; set; }

        public double ProcessTemperature { get; set; }

        public double CalibrationValue { get; set; }

        public string SensorName { get; set; }

        public string SensorSerialNumber { get; set; }

        public string DeviceName { get; set; }
        
        public string DeviceSerialNumber { get; set; }
    }
}
