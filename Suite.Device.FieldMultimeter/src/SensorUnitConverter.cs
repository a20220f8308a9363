/*
 * Maps the unit strings of the field device's DAQ service to SensorUnit values, for both live
 * channels and imported definitions.
 */
using Suite.Device.Enums;

namespace Suite.Device.FieldMultimeter
{
    internal static class SensorUnitConverter
    {
        /// <summary>
        /// Unrecognized strings fall back to µMolar, so a typo is not reported and reads as
        /// micromolar.
        /// </summary>
        public static SensorUnit ConvertFromFmmSensorUnit(string fmmSensorUnit)
        {
	        // Starts from the fallback and takes the first exact match. Only kPa is compared
	        // case-insensitively, so KPA maps to kPa while MV falls back. A null string matches
	        // nothing and throws at ToLower.
	        SensorUnit ret = SensorUnit.umolL;
	        if (fmmSensorUnit == "mm")
		        ret = SensorUnit.Millimeter;
	        else if (fmmSensorUnit == "mV")
		        ret = SensorUnit.MilliVolt;
			else if (fmmSensorUnit == "°")
				ret = SensorUnit.Ohm;
	        else if (fmmSensorUnit == "°C")
		        ret = SensorUnit.Temperature;
	        else if (fmmSensorUnit == "nmol/L")
		        ret = SensorUnit.nmol;
	        else if (fmmSensorUnit == "mmol/L")
		        ret = SensorUnit.mmolL;
	        else if (fmmSensorUnit == "µmol/L")
		        ret = SensorUnit.umolL;
	        else if (fmmSensorUnit == "g/L")
		        ret = SensorUnit.gl;
	        else if (fmmSensorUnit == "mg/L")
		        ret = SensorUnit.mgl;
	        else if (fmmSensorUnit == "% Sat")
		        ret = SensorUnit.saturation;
	        else if (fmmSensorUnit == "mS/cm")
		        ret = SensorUnit.Siemens;
	        else if (fmmSensorUnit == "m/s")
		        ret = SensorUnit.MeterPerSecond;
	        else if (fmmSensorUnit == "dbar")
				ret = SensorUnit.DBar;
	        else if (fmmSensorUnit.ToLower() == "kpa")
		        ret = SensorUnit.kPa;
	        else if (fmmSensorUnit == "")
		        ret = SensorUnit.AdcCount;

			return ret;
        }
    }
}
