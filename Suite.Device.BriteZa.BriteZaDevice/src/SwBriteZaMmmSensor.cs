using System;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.BriteZa.Multimeter;
using Suite.Device.Sensors;
using TelvaLio.OptodeSupport;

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

        public CalibrationFacet _calibrationFacet;

        public SwBriteZaMmmSensor(BriteZaCommonSettingSensorType commonSensorType, int channelNumber)
            : base(channelNumber)
        {
            BriteZaCommonSensorType = commonSensorType;
            _calibrationFacet = new CalibrationFacet(this);
        }

        public BriteZaCommonSettingSensorType BriteZaCommonSensorType { get; set; }
        public BriteZaTemperatureSensorTypes TemperatureType { get; set; } = BriteZaTemperatureSensorTypes.None;
        public AnalogInSettings AnalogInDeviceSettings { get; set; }
        public SensorEeprom Eeprom { get; set; }
        public SensorEeprom EepromOptical { get; private set; }
        public int Offset { get; set; }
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
        /// True after Sleep, until Wakeup.
        /// </summary>
        public bool InSleepMode { get; private set; }

        public void Sleep()
        {
            InSleepMode = true;
        }

        /// <summary>
        /// Measures the optode again, every given number of seconds.
        /// </summary>
        public void Wakeup(double seconds)
        {
            InSleepMode = false;
            ChangeSampling(seconds);
        }

        /// <summary>
        /// Measures the optode every given number of seconds.
        /// </summary>
        public void ChangeSampling(double seconds)
        {
            settingDelegate?.Invoke(DeviceSerial, SensorSerial, "setoptoperiod", (int)Math.Max(1, Math.Round(seconds)), ChannelNumber);
        }

        /// <summary>
        /// The calibrations the sensor's EEPROM holds, an optode's as two-point calibrations. One
        /// that was never written carries the time 0 (1970). Null without an EEPROM.
        /// </summary>
        public ICalibration FactoryCalibration => ReadCalibration(0);

        public ICalibration FieldCalibration => ReadCalibration(1);

        private ICalibration ReadCalibration(int field)
        {
            if (EepromOptical != null)
            {
                long Read(SensorOpticalEeprom name, int fieldOffset = 8) => EepromOptical.ReadEepromFieldOptical(name + fieldOffset * field) ?? 0;
                return new BriteZaTwoPointCalibration
                {
                    Dphi0 = (int)Read(SensorOpticalEeprom.reg5_calibration_phi0),
                    Dphi100 = (int)Read(SensorOpticalEeprom.reg5_calibration_phi100),
                    TemperatureLow = Read(SensorOpticalEeprom.reg5_calibration_T0),
                    TemperatureHigh = Read(SensorOpticalEeprom.reg5_calibration_T100),
                    Pressure = Read(SensorOpticalEeprom.reg5_calibration_pressure),
                    Humidity = Read(SensorOpticalEeprom.reg5_calibration_relative_humidity),
                    TimeCreated = FromEpoch(Read(SensorOpticalEeprom.reg5_calibration_time)),
                    Factor_f = Read(SensorOpticalEeprom.reg5_calibration_factor_f, 0),
                    Factor_m = Read(SensorOpticalEeprom.reg5_calibration_factor_m, 0),
                    comp_tau0_T = Read(SensorOpticalEeprom.reg5_temp_comp_tau0_T, 0),
                    comp_KSV_T = Read(SensorOpticalEeprom.reg5_temp_comp_KSV_T, 0),
                    comp_m_T = Read(SensorOpticalEeprom.reg5_temp_comp_m_T, 0),
                    SerialNumber = Read(SensorOpticalEeprom.reg5_serial_no, 0).ToString(),
                    SensorId = Id,
                    Unit = Unit
                };
            }
            if (Eeprom != null)
            {
                // The field calibration's words are the factory's, ten further on.
                long Read(SensorElectroChemicalEeprom name) => Eeprom.ReadEepromField(name + 10 * field) ?? 0;
                return new BriteZaCalibration
                {
                    preamp_setup = (int)Read(SensorElectroChemicalEeprom.eeprom_preamp_setup),
                    temp_comp_aNumber1 = (int)Read(SensorElectroChemicalEeprom.eeprom_fac_temp_comp_aNumber1),
                    Slope_Intercept_setup = (int)Read(SensorElectroChemicalEeprom.eeprom_fac_calibration_Slope_Intercept),
                    calibration_Temp = Read(SensorElectroChemicalEeprom.eeprom_fac_calibration_Temp) / 1000.0,
                    calibration_pressure = (int)Read(SensorElectroChemicalEeprom.eeprom_fac_calibration_pressure),
                    calibration_relative_humidity = (int)Read(SensorElectroChemicalEeprom.eeprom_fac_calibration_relative_humidity),
                    TimeCreated = FromEpoch(Read(SensorElectroChemicalEeprom.eeprom_fac_calibration_time)),
                    SerialNumber = SensorSerial,
                    Channel = ChannelNumber,
                    SensorId = Id
                };
            }
            return null;
        }

        private static DateTime FromEpoch(long seconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }

        public override double SWcalibratedValue(double dphi, double temperature)
        {
            return _calibrationFacet.SWcalibratedValue(dphi, temperature);
        }

        protected override ICalibrationFacet DoCreateCalibrationFacet()
        {
            return _calibrationFacet;
        }

        /// <summary>
        /// Two-point calibration of an optode channel in software: the amplifier measures the
        /// optode's phase at the two points, and the optode calculation turns phase and
        /// temperature into oxygen in the sensor's unit.
        /// </summary>
        public class CalibrationFacet : ITwoPointCalibrationFacet
        {
            private readonly SwBriteZaMmmSensor _sensor;
            private readonly Calibration _calibration = new Calibration();

            public CalibrationFacet(SwBriteZaMmmSensor sensor)
            {
                _sensor = sensor;
                Compensator = new TemperatureCompensator();
                Compensator.SetParameters(new Parameters { f = 0.817, m20 = 0.106, mt = -0.000301, tt = -0.0007, kt = 0.00953 });
                Compensator.SetCalibration(_calibration);
            }

            public TemperatureCompensator Compensator { get; }
            public BriteZaMmm.PressureMode Mode { get; set; } = BriteZaMmm.PressureMode.Auto;
            public double ManualPressureValue { get; set; }
            public int CalibrationPressure { get; set; }
            public int SensorCode { get; set; }
            public int Salinity { get; set; }
            public double Temperature { get; set; }
            public ISensor OtherTemperatureSensor { get; set; }
            public int CalibrationTemperatureHi { get; set; }
            public int CalibrationTemperatureLo { get; set; }
            public bool IsSignalHigh => false;
            public bool IsSignalLow => false;
            public bool IsReferenceSignalLow => false;
            public bool IsReferenceSignalHigh => false;

            public int Humidity
            {
                get => (int)_calibration.relHumidity_;
                set => _calibration.relHumidity_ = value;
            }

            public int Pressure
            {
                get => _calibration.totalPressure_;
                set => _calibration.totalPressure_ = value;
            }

            /// <summary>
            /// The amplifier knows its optode from the optode's EEPROM; there is no code to enter.
            /// </summary>
            public bool IsValidSensorCode(int code)
            {
                return false;
            }

            public void CalibrateHi()
            {
                Measure("calibratehigh");
                _calibration.T100_ = CalibrationTemperatureHi / 1000.0;
                _calibration.dphi100_ = _sensor.Dphi100;
            }

            public void CalibrateLo()
            {
                Measure("calibratelow");
                _calibration.T0_ = CalibrationTemperatureLo / 1000.0;
                _calibration.dphi0_ = _sensor.Dphi0;
            }

            /// <summary>
            /// Has the amplifier measure the point, then reads its phases into the sensor.
            /// </summary>
            private void Measure(string point)
            {
                _sensor.settingDelegate?.Invoke(_sensor.DeviceSerial, _sensor.SensorSerial, point, null, _sensor.ChannelNumber);
                _sensor.settingDelegate?.Invoke(_sensor.DeviceSerial, _sensor.SensorSerial, "readoptodecalibration", null, _sensor.ChannelNumber);
            }

            public long GetDphi0()
            {
                return (long)(_calibration.dphi0_ * 1000);
            }

            public long GetDphi100()
            {
                return (long)(_calibration.dphi100_ * 1000);
            }

            /// <summary>
            /// A stored calibration: temperatures, phases and salinity in thousandths.
            /// </summary>
            public void ApplyCalibrationRegisters(TwoPointCalibration calibration)
            {
                _calibration.T100_ = calibration.TemperatureHigh / 1000.0;
                _calibration.T0_ = calibration.TemperatureLow / 1000.0;
                _calibration.dphi100_ = calibration.Dphi100 / 1000.0;
                _calibration.dphi0_ = calibration.Dphi0 / 1000.0;
                _calibration.totalPressure_ = (int)calibration.Pressure;
                _calibration.relHumidity_ = calibration.Humidity;
                Salinity = (int)(calibration.Salinity / 1000);
            }

            public double SWcalibratedValue(double dphi, double temperature)
            {
                switch (_sensor.Unit)
                {
                    case SensorUnit.Airsaturation:
                        return Compensator.CalcOxygenPercentAirSaturation(temperature, dphi, Pressure);
                    case SensorUnit.OxygenPercentage:
                        return Compensator.CalcOxygenPercentage(temperature, dphi, Pressure);
                    case SensorUnit.MBar:
                        return Compensator.CalcOxygenPressureMbar(temperature, dphi);
                    default:
                        return Compensator.CalcOxygenPressureUMolar(temperature, dphi, Salinity, Pressure);
                }
            }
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

        internal static void RegisterType(ISensorRegistrar registrar)
        {
            LoadTimeFactory factory = no => new SwBriteZaMmmSensor(BriteZaCommonSettingSensorType.not_present, no);
            registrar.Register("SwBriteZaMmm", factory, typeof(SwBriteZaMmmSensor));
        }
    }
}
