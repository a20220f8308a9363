/*
 * Oxygen sensor for one meter channel that turns a raw phase reading into an oxygen value through
 * a TemperatureCompensator. Its nested CalibrationFacet is made once in the constructor, is handed
 * out by DoCreateCalibrationFacet and owns the Calibration record. CalibrateHi and CalibrateLo run
 * the device's two-point routine and copy the resulting registers in, while
 * ApplyCalibrationRegisters restores them from a stored calibration, and the unit-specific
 * computation reads them through the compensator. Values cross the device boundary in thousandths:
 * they are divided by 1000 on the way in and multiplied back on the way out.
 */
using System;
using Suite.Device.Enums;
using Suite.Device.Firesting.Wrapper;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Foundation;
using TelvaLio.OptodeSupport;

namespace Suite.Device.Firesting
{
    internal sealed class SwFirestingSensor : FirestingSensor
    {
        private readonly Wrapper.Device _device;
        /// <summary>
        /// One instance is shared by GetLastCalibratedValue, the overrides below and
        /// DoCreateCalibrationFacet, so settings made through the facet apply on every path.
        /// </summary>
        public readonly CalibrationFacet _calibrationFacet;


        public SwFirestingSensor(Wrapper.Device device, int channelNumber, double limit)
            : base(channelNumber, limit)
        {
            _device = device;
            RawUnit = SensorUnit.Volt;
            CalibrationType = CalibrationType.TwoPoint;
            _calibrationFacet = new CalibrationFacet(this);
        }

        private int _sensorCode;

        private bool IsValidSensorCode(int sensorCode)
        {
            return _device.IsValidSensorCode(sensorCode);
        }

        /// <summary>
        /// Temperature comes from the linked temperature sensor's newest value when one is set,
        /// otherwise from the fixed Temperature; the phase is this sensor's newest buffered value,
        /// and pressure and salinity come from the facet.
        /// </summary>
        public double GetLastCalibratedValue()
        {
            double t = _calibrationFacet.OtherTemperatureSensor != null
                ? _calibrationFacet.OtherTemperatureSensor.GetLastValue(1, 1) 
                : _calibrationFacet.Temperature;
            double dphi = GetLastValue(1, 1);
            int p = _calibrationFacet.Pressure;
            int s = _calibrationFacet.Salinity;
            return SWcalibratedValue(dphi, t, p, s);
        }

        public override double SWcalibratedValue(double dphi, double temperature)
        {
            int p = _calibrationFacet.Pressure;
            int s = _calibrationFacet.Salinity;
            return SWcalibratedValue(dphi, temperature, p, s);
        }


        public override double SWcalibratedValue(double dphi, double temperature, double pressure,
            double salinity)
        {
            return _calibrationFacet.SWcalibratedValue(dphi, temperature, pressure, salinity);
        }


        protected override ICalibrationFacet DoCreateCalibrationFacet()
        {
            return _calibrationFacet;
        }

        private void DoSetSensorCode(int sensorCode)
        {
            _sensorCode = sensorCode;
            // The value is also kept locally, and the SensorCode getter reads only that copy, not
            // the device.
            _device.SetSensorCode(ChannelNumber, sensorCode);
        }

        internal static void RegisterType(ISensorRegistrar registrar)
        {
            // Sensors built by the registrar have no device, so only facet members that do not
            // touch the device work on them.
            LoadTimeFactory ltf = delegate(int no) { return new SwFirestingSensor(null, no, 0); };
            registrar.Register("LabOptodeOxygen", ltf, typeof (SwFirestingSensor));
        }


        /// <summary>
        /// Passed to both device calibration routines as the repetition count and the resting
        /// period.
        /// </summary>
        private static readonly int CALIBRATION_REPETITIONCOUNT = 5;

        private static readonly int CALIBRATION_RESTINGPERIOD_DS = 5;

        public class CalibrationFacet : ITwoPointCalibrationFacet
        {
            private readonly Calibration _calibration;
            private readonly SwFirestingSensor _handle;

            private int _salinity;

            public CalibrationFacet(SwFirestingSensor handle)
            {
                _handle = handle;
                // The compensator gets the same fixed parameter set for every sensor and holds the
                // calibration object that later calibration steps fill in.
                Compensator = new TemperatureCompensator();
                _calibration = new Calibration();
                Parameters sensor = new Parameters
                {
                    f = 0.817,
                    mt = -0.000301,
                    m20 = 0.106,
                    tt = -0.0007,
                    kt = 0.00953
                };
                Compensator.SetParameters(sensor);
                Compensator.SetCalibration(_calibration);
            }

            public void CalibrateHi()
            {
                // Air pressure is measured before calibrating, so the pressure register read
                // afterwards belongs to this calibration run.
                _handle._device.MeasureAirPressure();
                _handle._device.CalibrateHi(_handle.ChannelNumber, CALIBRATION_REPETITIONCOUNT,
                    CALIBRATION_RESTINGPERIOD_DS);
                // Temperatures are kept in thousandths: a CalibrationTemperatureHi of 20000 gives
                // a T100_ of 20.0.
                _calibration.T100_ = CalibrationTemperatureHi/1000.0;
                _calibration.dphi100_ = _handle._device.GetRegister(_handle.ChannelNumber,
                    CalibrationRegister.PhaseHI)/1000.0;
                // Integer division truncates: a register value of 101325 stores 101.
                _calibration.totalPressure_ = _handle._device.GetRegister(_handle.ChannelNumber,
                    ResultRegister.TotalAirPressure)/1000;
            }

            public void CalibrateLo()
            {
                _handle._device.CalibrateLo(_handle.ChannelNumber, CALIBRATION_REPETITIONCOUNT,
                    CALIBRATION_RESTINGPERIOD_DS);

                // CalibrationTemperatureLo must be set before this call, because only its current
                // value is copied.
                _calibration.T0_ = CalibrationTemperatureLo/1000.0;
                _calibration.dphi0_ = _handle._device
                    .GetRegister(_handle.ChannelNumber, CalibrationRegister.PhaseLO)/1000.0;
            }

            public void ApplyCalibrationRegisters(TwoPointCalibration firestingCalibration)
            {
                // Temperatures and phases are divided by 1000, pressure and humidity are taken as
                // they are, and salinity is divided by 1000 and truncated, so 35500 becomes 35.
                _calibration.T100_ = firestingCalibration.TemperatureHigh/1000.0;
                _calibration.T0_ = firestingCalibration.TemperatureLow/1000.0;
                _calibration.totalPressure_ = (int) firestingCalibration.Pressure;
                _calibration.relHumidity_ = firestingCalibration.Humidity;
                _calibration.sensorCode_ = Convert.ToInt32(firestingCalibration.FiberType);
                _salinity = (int) (firestingCalibration.Salinity/1000.0);
                _calibration.dphi100_ = firestingCalibration.Dphi100/1000.0;
                _calibration.dphi0_ = firestingCalibration.Dphi0/1000.0;
                // Passes the updated record to the compensator again after all fields are written.
                Compensator.SetCalibration(_calibration);
            }

            public int Salinity
            {
                get { return _salinity; }
                set { _salinity = value; }
            }

            public long GetDphi0()
            {
                // Inverse of the division by 1000, truncated: a dphi0_ of 53.0004 gives 53000.
                return (long)(_calibration.dphi0_ * 1000);
            }

            public long GetDphi100()
            {
                return (long)(_calibration.dphi100_ * 1000);
            }

            public int Humidity
            {
                get { return (int) _calibration.relHumidity_; }
                set { _calibration.relHumidity_ = value; }
            }


            public int Pressure
            {
                get { return _calibration.totalPressure_; }
                set { _calibration.totalPressure_ = value; }
            }

            public int SensorCode
            {
                get { return _handle._sensorCode; }
                // Writes through to the device channel as well as to the cached field.
                set { _handle.DoSetSensorCode(value); }
            }

            public bool IsValidSensorCode(int sensorCode)
            {
                return _handle.IsValidSensorCode(sensorCode);
            }


            #region ITwoPointCalibrationFacet Members

            public ISensor OtherTemperatureSensor { get; set; }
            public int CalibrationTemperatureHi { get; set; }
            public int CalibrationTemperatureLo { get; set; }

            public double Temperature { get; set; }

            #endregion

            /// <summary>
            /// Read-only views of the outer sensor's flags, which only code outside the sensor
            /// sets.
            /// </summary>
            public bool IsSignalHigh
            {
                get { return _handle.IsSignalHigh; }
            }

            public bool IsSignalLow
            {
                get { return _handle.IsSignalLow; }
            }

            public bool IsReferenceSignalLow
            {
                get { return _handle.IsReferenceSignalLow; }
            }

            public bool IsReferenceSignalHigh
            {
                get { return _handle.IsReferenceSignalHigh; }
            }

            public double SWcalibratedValue(double dphi, double temperature)
            {
                // Uses the facet's own pressure and salinity.
                return SWcalibratedValue(dphi, temperature, Pressure, Salinity);
            }

            public double SWcalibratedValue(double dphi, double temperature, double pressure,
                double salinity)
            {
                double r;
                // The µmol/L value is computed for every unit, including units that do not use it;
                // the mg/L and nmol cases scale it.
                double mmhg = Compensator.CalcOxygenPressureUMolar(temperature, dphi, salinity, pressure);
                switch (_handle.Unit)
                {
                    case SensorUnit.saturation:
                        r = Compensator.CalcOxygenPercentage(temperature, dphi, pressure);
                        break;
                    case SensorUnit.Airsaturation:
                        r = Compensator.CalcOxygenPercentAirSaturation(temperature, dphi, pressure);
                        break;
                    case SensorUnit.MBar:
                        r = Compensator.CalcOxygenPressureMbar(temperature, dphi);
                        break;
                    case SensorUnit.umolL:
                        r = mmhg;
                        break;
                    case SensorUnit.mgl:
                        // Multiplies by the molar mass of O2 and divides by 1000: 250 µmol/L gives
                        // about 8.0 mg/L.
                        r = mmhg*31.999/1000.0;
                        break;
                    case SensorUnit.nmol:
                        r = mmhg*1000.0;
                        break;
                    case SensorUnit.mmHg:
                        // Converts mbar to mmHg: 212 mbar gives about 159.0 mmHg.
                        r = Compensator.CalcOxygenPressureMbar(temperature, dphi)*0.750061683;
                        break;
                    default:
                        // Units not listed, such as Volt, give NaN.
                        r = double.NaN;
                        break;
                }
                return r;
            }

            public TemperatureCompensator Compensator { get; private set; }
        }
    }
}
