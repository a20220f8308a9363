using Suite.Device.Enums;
using Suite.Device.Sensors;
using Suite.Foundation;

namespace Suite.Device.BriteZa.BriteZaDevice
{
    /// <summary>
    /// A channel of an amplifier as the service reports it, the application-side twin of the
    /// service's MultimeterSensor: sensor and device serials, activity, channel type, STOX and
    /// analog-out settings, and the conditions a calibration is made under.
    /// </summary>
    public class BriteZaMmmSensor : Sensor
    {
        public BriteZaMmmSensor(int channelNumber)
            : base(channelNumber, 0)
        {
        }

        public string DeviceSerial { get; set; }
        public string SensorSerial { get; set; }
        public bool IsActive { get; set; }
        public int channelType { get; set; }
        public int SensorFittingId { get; set; }
        public int SensorSizeId { get; set; }

        public bool CanStox { get; set; }
        public bool StoxIsActive { get; set; }
        public int StoxOnTimeSeconds { get; set; }
        public int StoxOffTimeSeconds { get; set; }

        public bool UseAnalogOut { get; set; }
        public bool UseAnalogOutCalibrated { get; set; }
        public double AnalogOutOffset { get; set; }
        public double AnalogOutSlope { get; set; }
        public bool AnalogOutPressureCal { get; set; }
        public bool AnalogOutTemperatureCal { get; set; }
        public bool UseTemperatureCompensation { get; set; }
        public bool UseTemperatureCompensationSolubility { get; set; }

        public double CalibrationTemp { get; set; }
        public int CalibrationPressure { get; set; }

        /// <summary>
        /// Every channel of an amplifier is calibrated through the BriteZa calibration, whatever
        /// its sensor type.
        /// </summary>
        public void SetCalibrationType(SensorType sensorType)
        {
            CalibrationType = CalibrationType.BriteZaMultimeter;
        }

        public void setSensorType(SensorType sensorType)
        {
            Type = sensorType;
        }

        /// <summary>
        /// The value of a reading computed in software at the temperature; a channel without an
        /// optode keeps the reading.
        /// </summary>
        public virtual double SWcalibratedValue(double dphi, double temperature)
        {
            return dphi;
        }

        internal static void RegisterType(ISensorRegistrar registrar)
        {
            LoadTimeFactory factory = no => new BriteZaMmmSensor(no);
            registrar.Register("BriteZaMmm", factory, typeof(BriteZaMmmSensor));
        }
    }
}
