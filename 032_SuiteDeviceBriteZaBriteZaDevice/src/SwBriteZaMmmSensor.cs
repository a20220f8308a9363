using Suite.Device.Enums;
using Suite.Device.BriteZa.Multimeter;

namespace Suite.Device.BriteZa.BriteZaDevice
{
    /// <summary>
    /// Sends a setting of a sensor to the service.
    /// </summary>
    public delegate void SettingEventHandler(string deviceSerial, string sensorSerial, string setting, object value, int channel);

    /// <summary>
    /// The sensor object the application works with: a channel of its common type (electrochemical,
    /// optode, temperature, analog in), with the sensor's EEPROM as the service read it, and its
    /// settings sent back through settingDelegate.
    /// </summary>
    public class SwBriteZaMmmSensor : BriteZaMmmSensor
    {
        public SettingEventHandler settingDelegate;

        public SwBriteZaMmmSensor(BriteZaCommonSettingSensorType commonSensorType, int channelNumber)
            : base(channelNumber)
        {
            BriteZaCommonSensorType = commonSensorType;
        }

        public BriteZaCommonSettingSensorType BriteZaCommonSensorType { get; set; }
        public BriteZaTemperatureSensorTypes TemperatureType { get; set; } = BriteZaTemperatureSensorTypes.None;
        public AnalogInSettings AnalogInDeviceSettings { get; set; }
        public SensorEeprom Eeprom { get; set; }
        public SensorEeprom EepromOptical { get; private set; }
        public int Offset { get; set; }
        public int SensorSizeId { get; set; }
        public double Dphi0 { get; set; }
        public double Dphi100 { get; set; }

        public double AnumberSensor { get; set; }
        public bool UseInterferenceCompensation { get; set; }
        public NitrateCalibrationType LogCalibration { get; set; }
        public NitrateCalibrationType NewLogCalibrationType { get; set; }

        public void SetEepromOptical(SensorEeprom eeprom)
        {
            EepromOptical = eeprom;
        }

        /// <summary>
        /// Sends the sensor's whole configuration under the given setting name, in the order of the
        /// service's SetBriteZaConfiguration: STOX active, on and off times, polarisation, pre-amp,
        /// analog out, temperature compensation, A number, offset, analog-out calibrated, offset
        /// and slope, temperature and pressure calibration of the analog out, and solubility
        /// compensation.
        /// </summary>
        public void UpdateChannelSettings(string setting)
        {
            object[] configuration =
            {
                StoxIsActive, StoxOnTimeSeconds, StoxOffTimeSeconds, (int)Polarisation, (int)PreAmp,
                UseAnalogOut, UseTemperatureCompensation, ANumber, Offset, UseAnalogOutCalibrated,
                AnalogOutOffset, AnalogOutSlope, AnalogOutTemperatureCal, AnalogOutPressureCal,
                UseTemperatureCompensationSolubility
            };
            settingDelegate?.Invoke(DeviceSerial, SensorSerial, setting, configuration, ChannelNumber);
        }
    }
}
