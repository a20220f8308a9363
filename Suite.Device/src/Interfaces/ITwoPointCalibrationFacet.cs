/*
 * Extends a calibration facet for two-point calibration, holding reference conditions such as
 * temperature, pressure, humidity and salinity alongside the high and low points set by
 * CalibrateHi and CalibrateLo.
 */
using Suite.Foundation;

namespace Suite.Device.Interfaces
{
	public interface ITwoPointCalibrationFacet : ICalibrationFacet
	{
		int Humidity { get; set; }
		int SensorCode { get; set; }
		int Pressure { get; set; }
		int Salinity { get; set; }
		double Temperature { get; set; }

		void CalibrateHi();
		void CalibrateLo();

		bool IsSignalHigh { get; }
		bool IsSignalLow { get; }

		bool IsReferenceSignalLow { get; }
		bool IsReferenceSignalHigh { get; }

		/// <summary>
		/// Checks a candidate value for the SensorCode property.
		/// </summary>
		bool IsValidSensorCode(int code);
		ISensor OtherTemperatureSensor { get; set; }
		int CalibrationTemperatureHi { get; set; }
		int CalibrationTemperatureLo { get; set; }

		long GetDphi0();
		long GetDphi100();

		/// <summary>
		/// Applies the register values of a TwoPointCalibration to this facet.
		/// </summary>
		void ApplyCalibrationRegisters(TwoPointCalibration firestingCalibration);
	}
}
