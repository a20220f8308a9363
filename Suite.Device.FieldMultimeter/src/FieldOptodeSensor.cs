/*
 * Converts an oxygen optode's phase reading (dphi) and temperature into an oxygen value in the
 * sensor's selected unit, and holds the two-point calibration that conversion uses. The
 * constructor builds a TemperatureCompensator with fixed coefficients and gives it the Calibration
 * object that the nested CalibrationFacet later fills. The facet fills it either from stored
 * device registers or by measuring the channel through the remote service at the high and low
 * points. SWcalibratedValue reads pressure and salinity from the facet and asks the compensator
 * for the result.
 */
using System.Collections.Generic;
using Suite.Device.Interfaces;
using Suite.Device.Enums;
using Suite.Device.Sensors;
using Suite.Foundation;
using TelvaLio.Services.FOM;
using TelvaLio.Services.Daq;
using TelvaLio.OptodeSupport;
using Client = TelvaLio.Services.FOM.Client;

namespace Suite.Device.FieldMultimeter
{
	public class FieldOptodeSensor : FieldMultimeterSensor
	{
		private readonly Client				_service;
		private readonly CalibrationFacet	_calibrationFacet;
		private readonly TemperatureCompensator _compensator;
		private readonly Calibration          _calibration;
		/// <summary>
		/// Backing value for the facet's Salinity, which stays 0 until that setter runs.
		/// </summary>
		private double								 _salinity;

		public FieldOptodeSensor(int channelNumber, double limit, Client service, Daq daq) 
						: base(CalibrationType.TwoPoint, channelNumber, limit, daq)
		{
			_calibration = new Calibration();
			// These coefficients are fixed, so every instance uses the same values.
			Parameters parameters = new Parameters() {
				f = 0.817,
				mt = -0.000301,
				m20 = 0.106,
				tt = -0.0007,
				kt = 0.00953
			};

			_compensator = new TemperatureCompensator();
			_compensator.SetParameters(parameters);
			_compensator.SetCalibration(_calibration);

			_calibrationFacet = new CalibrationFacet(this);

			_service = service;

			CalibrationType = CalibrationType.TwoPoint;
			Type = SensorType.O2;

			RawUnit = SensorUnit.Ohm;

			IsInserted = true;
		}

		internal override void HandleData(IEnumerable<SensorData> samples)
		{
			base.HandleData(samples);
		}

		protected override ICalibrationFacet DoCreateCalibrationFacet()
		{
			return _calibrationFacet;
		}

		internal static void RegisterType(ISensorRegistrar registrar)
		{
			// Instances built by this factory get the registrar's channel number, a limit of 0.0,
			// and no service or DAQ.
			LoadTimeFactory factory = no => new FieldOptodeSensor(no, 0.0, null, null);

			registrar.Register(@"FomOxygen", factory, typeof(FieldOptodeSensor) );
		}

		public double SWcalibratedValue(double dphi, double temperature)
		{
			// Uses the facet's current values: pressure is 1013 until changed, and salinity is 0
			// until set. Both are ints and widen to double for the full overload.
			int pressure = _calibrationFacet.Pressure;
			int salinity = _calibrationFacet.Salinity;

			return SWcalibratedValue(dphi, temperature, pressure, salinity);
		}

		public double SWcalibratedValue(double dphi, double temperature, double pressure, double salinity)
		{
			// Computed for every unit, but only the µmol/L, mg/L and nmol/L cases use it. It is
			// also the only path here that passes salinity to the compensator.
			double o2PressureUMolar = _compensator.CalcOxygenPressureUMolar(temperature, dphi, salinity, pressure);
			double result;
			switch(Unit)
			{
				case SensorUnit.saturation:
					result = _compensator.CalcOxygenPercentage(temperature, dphi, pressure);
					break;

				case SensorUnit.Airsaturation:
					result = _compensator.CalcOxygenPercentAirSaturation(temperature, dphi, pressure);
					break;

				case SensorUnit.MBar:
					result = _compensator.CalcOxygenPressureMbar(temperature, dphi);
					break;

				case SensorUnit.umolL:  // umole/l
					result = o2PressureUMolar;
					break;

				case SensorUnit.mgl: // mg/l
					// Multiplies by the molar mass of O2 in g/mol and divides by 1000, e.g. 250
					// µmol/L × 31.999 / 1000 ≈ 8.0 mg/L.
					result = o2PressureUMolar * 31.999/1000.0;
					break;

				case SensorUnit.nmol: // nanomole/l
					// 1 µmol/L is 1000 nmol/L, so 250 µmol/L gives 250000.
					result = o2PressureUMolar * 1000.0;
					break;

				case SensorUnit.Torr:
					// Converts millibar to Torr, e.g. 200 mbar × 0.750061683 ≈ 150.0 Torr.
					result = _compensator.CalcOxygenPressureMbar(temperature, dphi) * 0.750061683;
					break;

				default:
					// Any unit not listed here yields NaN instead of throwing.
					result = double.NaN;
					break;
			}

			return result;
		}

		/// <summary>
		/// Two-point calibration view of the outer sensor that reads and writes the sensor's
		/// Calibration and _salinity through _handle, and measures through the sensor's service.
		/// </summary>
		private class CalibrationFacet : ITwoPointCalibrationFacet
		{
			private readonly FieldOptodeSensor _handle;

			public CalibrationFacet(FieldOptodeSensor handle)
			{
				_handle = handle;
				// Goes through the Pressure setter into the sensor's Calibration. This works only
				// because the sensor constructor creates _calibration before this facet.
				Pressure = 1013;
			}

			/// <summary>
			/// Loads register values: temperatures and dphi are divided by 1000, so a
			/// TemperatureHigh of 25000 becomes 25.0. Pressure is reset to 1013 whatever was set
			/// before.
			/// </summary>
			public void ApplyCalibrationRegisters(TwoPointCalibration firestingCalibration)
			{
				_handle._calibration.T100_ = firestingCalibration.TemperatureHigh / 1000.0;
				_handle._calibration.T0_ = firestingCalibration.TemperatureLow / 1000.0;

				_handle._calibration.totalPressure_ = 1013;
				_handle._calibration.relHumidity_ = (int)firestingCalibration.Humidity;
				_handle._calibration.sensorCode_ = System.Convert.ToInt32(firestingCalibration.FiberType);

				// Firesting register containing Dphi * 10^3
				_handle._calibration.dphi100_ = firestingCalibration.Dphi100 / 1000.0;
				_handle._calibration.dphi0_ = firestingCalibration.Dphi0 / 1000.0;
			}

			public double Temperature { get; set; }
			/// <summary>
			/// Stored on the outer sensor so that the short SWcalibratedValue overload reads it.
			/// </summary>
			public int Salinity 
			{ 
				get 
				{ 
					return (int)_handle._salinity; 
				} 
				set 
				{ 
					_handle._salinity = (double)value;
				} 
			}

			public int Pressure 
			{ 
				get 
				{ 
					return _handle._calibration.totalPressure_; 
				} 
				set 
				{ 
					_handle._calibration.totalPressure_ = value;
				} 
			}

			/// <summary>
			/// Set CalibrationTemperatureHi (in thousandths) before calling, since it is read here.
			/// Unlike the register path, the measured dphi is stored without dividing by 1000.
			/// </summary>
			public void CalibrateHi()
			{
				_handle._calibration.dphi100_ = _handle._service.Measure(_handle.Daq.Locator, _handle.ChannelNumber);
				_handle._calibration.T100_ = CalibrationTemperatureHi / 1000.0;
			}

			/// <summary>
			/// Same as CalibrateHi for the zero point, using CalibrationTemperatureLo.
			/// </summary>
			public void CalibrateLo()
			{
				_handle._calibration.dphi0_ = _handle._service.Measure(_handle.Daq.Locator, _handle.ChannelNumber);
				_handle._calibration.T0_ = CalibrationTemperatureLo / 1000.0;
			}

			public bool IsSignalHigh { get; set; }
			public bool IsSignalLow { get; set; }
			public bool IsReferenceSignalLow { get; set; }
			public bool IsReferenceSignalHigh { get; set; }
			public ISensor OtherTemperatureSensor { get; set; }

			public int CalibrationTemperatureHi { get; set; }
			public int CalibrationTemperatureLo { get; set; }

			/// <summary>
			/// Reverses the register scaling and truncates toward zero, e.g. a dphi0_ of 53.1234
			/// gives 53123.
			/// </summary>
			public long GetDphi0()
			{
				return (long)(_handle._calibration.dphi0_ * 1000.0);
			}

			public long GetDphi100()
			{
				return (long)(_handle._calibration.dphi100_ * 1000.0);
			}

			public bool IsValidSensorCode(int code)
			{
				return TelvaLio.OptodeSupport.SensorCodeValidate.IsValidSensorCode(code);
			}

			/// <summary>
			/// The getter queries the service on each read. The setter writes both the local
			/// calibration and the device, so a later get reads back the device's value.
			/// </summary>
			public int SensorCode {
				get
				{
					return _handle._service.GetSensorCode(_handle.Daq.Locator, _handle.ChannelNumber);
				}
				set
				{
					_handle._calibration.sensorCode_ = value;
					_handle._service.SetSensorCode(_handle.Daq.Locator, _handle.ChannelNumber, value);
				}
			}

			public int Humidity 
			{ 
				get 
				{ 
					return (int)_handle._calibration.relHumidity_; 
				} 
				set 
				{ 
					_handle._calibration.relHumidity_ = value;
				} 
			}
		}
	}
}
