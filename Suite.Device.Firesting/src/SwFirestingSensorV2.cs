/*
 * Oxygen optode channel that turns a phase reading (dphi) and a temperature into oxygen values
 * through a TemperatureCompensator held in a nested calibration facet. The facet owns a
 * Calibration stage and the compensator parameters. The stage is filled either by the two-point
 * routine, which drives the device and reads its registers, or from a stored TwoPointCalibration.
 * The sensor forwards its conversions to the facet and takes pressure and salinity from the facet
 * when the caller gives none. GetLastCalibratedValue pairs the last raw reading with another
 * sensor's temperature or a fixed one, and new sensors report in nmol.
 */
using Suite.Device.Enums;
using Suite.Device.FirestingV2.Wrapper;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Foundation;
using System;
using TelvaLio.OptodeSupport;

namespace Suite.Device.Firesting
{
    public sealed class SwFirestingSensorV2 : Firesting.FirestingSensorV2
    {
        #region CalibrationTime Members
        /// <summary>
        /// Passed to the device as the repetition count and resting period for both calibration
        /// points.
        /// </summary>
        private static readonly int CALIBRATION_REPETITIONCOUNT = 5;
        private static readonly int CALIBRATION_RESTINGPERIOD_DS = 5;
        #endregion

        #region Calibration Facet
        /// <summary>
        /// Two-point calibration state for one sensor; it reaches the device, the sensor code and
        /// the signal flags through the owning sensor handle.
        /// </summary>
        public class CalibrationFacet : ITwoPointCalibrationFacet
        {
            DateTime calibrationTimestamp;
            /// <summary>
            /// The stage the compensator is given; CalibrateHi, CalibrateLo and
            /// ApplyCalibrationRegisters write into it.
            /// </summary>
            Calibration calibrationStage1;
            private SwFirestingSensorV2 handle;
            /// <summary>
            /// Whole-unit salinity that the two-argument conversion uses as its default.
            /// </summary>
            int salinity;
            private TelvaLio.OptodeSupport.Calibration _optodeCalibration;

            /// <summary>
            /// Starts the compensator with fixed default parameters.
            /// </summary>
            public CalibrationFacet(SwFirestingSensorV2 handle)
            {
                this.handle = handle;
                this.Compensator = new TemperatureCompensator();
                this.calibrationStage1 = new Calibration();
                TelvaLio.OptodeSupport.Parameters eeprom_values = new TelvaLio.OptodeSupport.Parameters();
                eeprom_values.f = 0.817;
                eeprom_values.mt = -0.000301;
                eeprom_values.m20 = 0.106;
                eeprom_values.tt = -0.0007;
                eeprom_values.kt = 0.00953;
                Compensator.SetParameters(eeprom_values);
                Compensator.SetCalibration(this.calibrationStage1);
                // OptodeCalibrationFacet returns the handle's current facet, which is still null
                // while the sensor constructor builds its first facet. Only a facet built later by
                // UpdateCalibrationFacet takes over an OptodeCalibration set on the previous
                // facet, in place of the fresh stage.
                if (handle.OptodeCalibrationFacet != null && handle.OptodeCalibrationFacet._optodeCalibration != null)
                {
                    Compensator.SetCalibration(handle.OptodeCalibrationFacet._optodeCalibration);
                }

            }
            /// <summary>
            /// Same as the default constructor, but with caller-supplied parameters such as values
            /// read from the EEPROM.
            /// </summary>
            public CalibrationFacet(SwFirestingSensorV2 handle, TelvaLio.OptodeSupport.Parameters parameters)
            {
                this.handle = handle;
                this.Compensator = new TemperatureCompensator();
                this.calibrationStage1 = new Calibration();

                Compensator.SetParameters(parameters);
                Compensator.SetCalibration(this.calibrationStage1);
                if (handle.OptodeCalibrationFacet != null && handle.OptodeCalibrationFacet._optodeCalibration != null)
                {
                    Compensator.SetCalibration(handle.OptodeCalibrationFacet._optodeCalibration);
                }

            }

            
            /// <summary>
            /// A null calibration is ignored, and the compensator keeps its current one.
            /// </summary>
            public void UpdateCalibration(Calibration cal)
            {
                if (cal != null)
                {
                    Compensator.SetCalibration(cal);
                }
            }

            #region ICalibrationFacet Members

            public int CalibrationPressure { get; set; }
            
            /// <summary>
            /// Air pressure is measured first, then the high point is run, then its registers are
            /// read. Registers and CalibrationTemperatureHi are in thousandths, so a DPHI100
            /// register of 52345 becomes 52.345. CalibrationTemperatureHi must be set before this
            /// call.
            /// </summary>
            public void CalibrateHi()
            {
                this.handle.device.MeasureAirPressure();
                this.handle.device.CalibrateHi(this.handle.ChannelNumber, CALIBRATION_REPETITIONCOUNT, CALIBRATION_RESTINGPERIOD_DS);

                calibrationStage1.T100_ = this.CalibrationTemperatureHi / 1000.0;
                calibrationStage1.dphi100_ = this.handle.device.GetRegister(this.handle.ChannelNumber, CalibrationRegister.DPHI100) / 1000.0;

                int result = this.handle.device.GetRegister(this.handle.ChannelNumber, ResultRegister.Pressure);
                // Integer division drops the fraction: a register value of 1013250 gives 1013 for
                // both the reported and the stored pressure.
                this.CalibrationPressure = result / 1000;
                this.calibrationStage1.totalPressure_ = result / 1000;
            }
            
            /// <summary>
            /// Unlike the high point, this measures no pressure; it stores T0 and dphi0 from the
            /// device in the same thousandths scaling and then stamps the calibration time.
            /// </summary>
            public void CalibrateLo()
            {
                this.handle.device.CalibrateLo(this.handle.ChannelNumber, CALIBRATION_REPETITIONCOUNT, CALIBRATION_RESTINGPERIOD_DS);

                calibrationStage1.T0_ = this.CalibrationTemperatureLo / 1000.0;
                calibrationStage1.dphi0_ = this.handle.device.GetRegister(this.handle.ChannelNumber, CalibrationRegister.DPHI0) / 1000.0;

                this.SetCalibrationTimeStamp();
            }

            private void SetCalibrationTimeStamp()
            {
                // Whole seconds since the Unix epoch, truncated to int.
                int secsSinceEpoch = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                this.CalibrationUnixTimestamp = secsSinceEpoch;
            }

            /// <summary>
            /// Loads a stored calibration. The stage is filled first, the Compensator then gets it,
            /// and the parameters built from the same stage are set last.
            /// </summary>
            public void ApplyCalibrationRegisters(TwoPointCalibration firestingCalibration)
            {
                calibrationStage1.T100_ = firestingCalibration.TemperatureHigh / 1000.0;
                calibrationStage1.T0_ = firestingCalibration.TemperatureLow / 1000.0;

                // Pressure is truncated to int with no scaling, unlike the temperatures and
                // phases, which are divided by 1000.
                calibrationStage1.totalPressure_ = (int)firestingCalibration.Pressure;

                calibrationStage1.relHumidity_ = firestingCalibration.Humidity;

                calibrationStage1.sensorCode_ = 0; // Not applicable for F
                // Truncated after scaling, e.g. 35500 gives 35.
                salinity = (int)(firestingCalibration.Salinity / 1000.0);

                calibrationStage1.dphi100_ = firestingCalibration.Dphi100 / 1000.0;
                calibrationStage1.dphi0_ = firestingCalibration.Dphi0 / 1000.0;

                // Set KSVT Compensation Coefficients

                calibrationStage1.comp_KSVT = firestingCalibration.comp_KSV_T;
                calibrationStage1.comp_m_T = firestingCalibration.comp_m_T;
                calibrationStage1.comp_Tau0 = firestingCalibration.comp_tau0_T;

                calibrationStage1.factor_f = firestingCalibration.Factor_f;
                calibrationStage1.factor_m = firestingCalibration.Factor_m;
                // Converted to UTC first, so a local TimeCreated gives the same epoch seconds that
                // CalibrateLo would record.
                DateTime dtTimeCreated = firestingCalibration.TimeCreated.ToUniversalTime();
                int secsSinceEpoch = (int)dtTimeCreated.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                this.CalibrationUnixTimestamp = secsSinceEpoch;

                Compensator.SetCalibration(calibrationStage1);

                TelvaLio.OptodeSupport.Parameters parameters = new TelvaLio.OptodeSupport.Parameters();

                // The compensator takes these in natural units: f and m20 are divided by 1000, mt
                // by 1000000, and kt and tt by 100000, so a Factor_f of 817 becomes 0.817.
                parameters.f = calibrationStage1.factor_f / 1000.0;
                parameters.m20 = calibrationStage1.factor_m / 1000.0;
                parameters.mt = calibrationStage1.comp_m_T / 1000000.0;
                parameters.kt = calibrationStage1.comp_KSVT / 100000.0;
                parameters.tt = calibrationStage1.comp_Tau0 / 100000.0;

                Compensator.SetParameters(parameters);
            }

            #region Properties
            /// <summary>
            /// Read by a facet built later through UpdateCalibrationFacet, which then calibrates
            /// its compensator with it.
            /// </summary>
            public TelvaLio.OptodeSupport.Calibration OptodeCalibration
            {
                get
                {
                    return this._optodeCalibration;
                }
                set
                {
                    this._optodeCalibration = value;
                }
            }
            public int Salinity
            {
                get
                {
                    return this.salinity;
                }
                set
                {
                    this.salinity = value;
                }
            }
            /// <summary>
            /// Inverse of the divide-by-1000 scaling, truncated toward zero: a dphi0_ of 52.3456
            /// returns 52345.
            /// </summary>
            public long GetDphi0()
            {
                return (long)(calibrationStage1.dphi0_ * 1000);
            }
            public long GetDphi100()
            {
                return (long)(calibrationStage1.dphi100_ * 1000);
            }
            public long GetT0()
            {
                return (long)(calibrationStage1.T0_ * 1000);
            }
            public long GetT100()
            {
                return (long)(calibrationStage1.T100_ * 1000);
            }
            /// <summary>
            /// The int cast truncates a fractional stored humidity.
            /// </summary>
            public int Humidity
            {
                get
                {
                    return (int)calibrationStage1.relHumidity_;
                }
                set
                {
                    calibrationStage1.relHumidity_ = value;
                }
            }
            /// <summary>
            /// Same field as the stored total pressure; the two-argument conversion uses it as the
            /// default pressure.
            /// </summary>
            public int Pressure
            {
                get
                {
                    return calibrationStage1.totalPressure_;
                }
                set
                {
                    calibrationStage1.totalPressure_ = value;
                }
            }
            /// <summary>
            /// Reads the handle's cached code; setting it also writes the code to the device
            /// channel.
            /// </summary>
            public int SensorCode
            {
                get
                {
                    return this.handle.sensorCode;
                }
                set
                {
                    this.handle.DoSetSensorCode(value);
                }
            }
            public bool IsValidSensorCode(int sensorCode)
            {
                return this.handle.IsValidSensorCode(sensorCode);
            }

            /// <summary>
            /// When set, GetLastCalibratedValue reads the temperature from this sensor; when null,
            /// it uses Temperature instead.
            /// </summary>
            public ISensor OtherTemperatureSensor { get; set; }
            /// <summary>
            /// In thousandths of a degree, since the calibration routines divide them by 1000; set
            /// them before calling CalibrateHi or CalibrateLo.
            /// </summary>
            public int CalibrationTemperatureHi { get; set; }
            public int CalibrationTemperatureLo { get; set; }
            public double Temperature { get; set; }
            /// <summary>
            /// These read the sensor's flags through their protected getters, which the nested
            /// class is allowed to use.
            /// </summary>
            public bool IsSignalHigh { get { return this.handle.IsSignalHigh; } }
            public bool IsSignalLow { get { return this.handle.IsSignalLow; } }
            public bool IsReferenceSignalLow { get { return this.handle.IsReferenceSignalLow; } }
            public bool IsReferenceSignalHigh { get { return this.handle.IsReferenceSignalHigh; } }
            #endregion
            #endregion

            #region SW Calibration
            public double SWcalibratedValue(double dphi, double temperature)
            {
                return SWcalibratedValue(dphi, temperature, this.Pressure, this.Salinity);
            }

            public double SWcalibratedValue(double dphi, double temperature, double pressure, double salinity)
            {
                double returnValue;

                // Computed for every unit, though only the µmol/l, mg/l and nmol/l cases use it.
                double measuredValue = Compensator.CalcOxygenPressureUMolar(temperature, dphi, salinity, pressure);
                switch (this.handle.Unit)
                {
                    // The percentage cases use pressure but not salinity; the mbar and mmHg cases
                    // use neither.
                    case SensorUnit.OxygenPercentage:           //--> % frOm O2
                        returnValue = Compensator.CalcOxygenPercentage(temperature, dphi, pressure);
                        break;
                    case SensorUnit.Airsaturation:   //--> %frOm Air
                        returnValue = Compensator.CalcOxygenPercentAirSaturation(temperature, dphi, pressure);
                        break;
                    case SensorUnit.MBar:
                        returnValue = Compensator.CalcOxygenPressureMbar(temperature, dphi);
                        break;
                    case SensorUnit.umolL:    //--> oxygen in µmol/l umol/l
                        returnValue = measuredValue;
                        break;
                    case SensorUnit.mgl: //mg/l
                        // µmol/l times the molar mass of O2 gives µg/l, and dividing by 1000 gives
                        // mg/l: 250 µmol/l gives 7.99975 mg/l.
                        returnValue = (measuredValue * 31.999) / 1000.0;
                        break;
                    case SensorUnit.nmol: //nmol/l
                        // µmol/l times 1000 gives nmol/l, the default Unit of this sensor.
                        returnValue = measuredValue * 1000.0;
                        break;
                    case SensorUnit.mmHg:  //--> pp mmHg
                        // Converts mbar to mmHg: 200 mbar gives about 150.01 mmHg.
                        returnValue = Compensator.CalcOxygenPressureMbar(temperature, dphi) * 0.7500616830000000000000000000;
                        break;
                    default:
                        // Any other unit, such as the raw Bar unit, yields NaN.
                        returnValue = Double.NaN;
                        break;
                }
                return returnValue;
            }
            // Property for built In TemperatureCompensator
            public TemperatureCompensator Compensator
            {
                get;
                private set;
            }
            public DateTime CalibrationTimestamp
            {
                get
                {
                    return this.calibrationTimestamp;
                }
                set
                {
                    this.calibrationTimestamp = value;
                }
            }
            /// <summary>
            /// Set by CalibrateLo and by ApplyCalibrationRegisters; it is separate from
            /// CalibrationTimestamp, which only its own setter changes.
            /// </summary>
            public int CalibrationUnixTimestamp { get; set; }
            #endregion
        }
        #endregion
        /// <summary>
        /// Cached sensor code, changed only together with the device write in DoSetSensorCode.
        /// </summary>
        int sensorCode;
        /// <summary>
        /// Null for instances made by the load-time factory; CalibrateHi, CalibrateLo and setting
        /// the sensor code then fail on it.
        /// </summary>
        readonly Suite.Device.FirestingV2.Wrapper.Device device;
        /// <summary>
        /// Replaced by UpdateCalibrationFacet; the conversions always go through the current facet.
        /// </summary>
        public CalibrationFacet _calibrationFacet;

        public SwFirestingSensorV2(Suite.Device.FirestingV2.Wrapper.Device device, int channelNumber, double limit)
            : base(channelNumber, limit)
        {
            this.device = device;

            this.RawUnit = SensorUnit.Bar;
            CalibrationType = CalibrationType.TwoPoint;

            // Built before Unit is set and while OptodeCalibrationFacet is still null, so it
            // starts with its own empty stage.
            _calibrationFacet = new CalibrationFacet(this);
            this.Unit = SensorUnit.nmol;
        }

        /// <summary>
        /// Same set-up, but the compensator starts with the given EEPROM parameters instead of the
        /// defaults.
        /// </summary>
        public SwFirestingSensorV2(Suite.Device.FirestingV2.Wrapper.Device device, int channelNumber, double limit, Parameters eepromparameters)
            : base(channelNumber, limit)
        {
            this.device = device;

            this.RawUnit = SensorUnit.Bar;
            CalibrationType = CalibrationType.TwoPoint;

            _calibrationFacet = new CalibrationFacet(this, eepromparameters);
            this.Unit = SensorUnit.nmol;
        }

        public void UpdateCalibrationFacetParameters(Parameters parameters)
        {
        }

        /// <summary>
        /// Builds a new facet with default parameters. The old stage's calibration values,
        /// pressure, salinity and temperature settings are not carried over; only an
        /// OptodeCalibration held by the old facet is.
        /// </summary>
        public void UpdateCalibrationFacet()
        {
            _calibrationFacet = new CalibrationFacet(this);
        }
        /// <summary>
        /// Hands the calibration to the current facet's compensator; null is ignored.
        /// </summary>
        public void UpdateCalibrationFacet(Calibration cal)
        {
            _calibrationFacet.UpdateCalibration(cal);
        }
        #region Optode Calibration Facet
        public CalibrationFacet OptodeCalibrationFacet
        {
            get
            {
                return this._calibrationFacet;
            }
        }
        #endregion

        private bool IsValidSensorCode(int sensorCode)
        {
            return true;
        }

        /// <summary>
        /// Converts the newest raw reading, using the other sensor's newest temperature when one is
        /// set and the facet's pressure and salinity.
        /// </summary>
        public double GetLastCalibratedValue()
        {
            var tempSensor = this._calibrationFacet.OtherTemperatureSensor;

            double tempRaw = tempSensor == null
                                ? this._calibrationFacet.Temperature
                                : tempSensor.GetLastValue(1.0, 1.0);
            // The base GetLastValue ignores these arguments.
            double raw = this.GetLastValue(1.0, 1.0);
            int pressure = _calibrationFacet.Pressure;
            int salinity = _calibrationFacet.Salinity;

            double f = SWcalibratedValue(raw, tempRaw, pressure, salinity);

            return f;
        }

        /// <summary>
        /// Takes pressure and salinity from the facet, the same way as the facet's own two-argument
        /// overload.
        /// </summary>
        public override double SWcalibratedValue(double dphi, double temperature)
        {
            int pressure = _calibrationFacet.Pressure;
            int salinity = _calibrationFacet.Salinity;

            return SWcalibratedValue(dphi, temperature, pressure, salinity);
        }


        public override double SWcalibratedValue(double dphi, double temperature, double pressure, double salinity)
        {
            return _calibrationFacet.SWcalibratedValue(dphi, temperature, pressure, salinity);
        }

        /// <summary>
        /// Returns the existing facet rather than a new one, so the base class and the sensor share
        /// one calibration state.
        /// </summary>
        protected override ICalibrationFacet DoCreateCalibrationFacet()
        {
            return _calibrationFacet;
        }

        /// <summary>
        /// The cached value changes before the device write, so if the write throws, the cache
        /// already holds the new code.
        /// </summary>
        private void DoSetSensorCode(int sensorCode)
        {
            this.sensorCode = sensorCode;
            this.device.SetSensorCode(this.ChannelNumber, sensorCode);
        }

        /// <summary>
        /// Load-time instances get no device and the fixed default parameters. Only the channel
        /// number comes from the factory.
        /// </summary>
        internal static void RegisterType(ISensorRegistrar registrar)
        {
            LoadTimeFactory createHandle = no => new SwFirestingSensorV2(null, no, 0.0);
            registrar.Register("LabOptodeOxygenV2", createHandle, typeof(SwFirestingSensorV2));
        }
    }
}
