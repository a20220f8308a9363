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
	        SensorUnit ret = SensorUnit.µMolar;
	        if (fmmSensorUnit == "mm")
		        ret = SensorUnit.mm;
	        else if (fmmSensorUnit == "mV")
		        ret = SensorUnit.mV;
			else if (fmmSensorUnit == "°")
				ret = SensorUnit.Ohm;
	        else if (fmmSensorUnit == "°C")
		        ret = SensorUnit.Temperature;
	        else if (fmmSensorUnit == "nmol/L")
		        ret = SensorUnit.nM;
	        else if (fmmSensorUnit == "mmol/L")
		        ret = SensorUnit.mM;
	        else if (fmmSensorUnit == "µmol/L")
		        ret = SensorUnit.µMolar;
	        else if (fmmSensorUnit == "g/L")
		        ret = SensorUnit.g_l;
	        else if (fmmSensorUnit == "mg/L")
		        ret = SensorUnit.mg_l;
	        else if (fmmSensorUnit == "% Sat")
		        ret = SensorUnit.PercentSaturation;
	        else if (fmmSensorUnit == "mS/cm")
		        ret = SensorUnit.ConductivitySI;
	        else if (fmmSensorUnit == "m/s")
		        ret = SensorUnit.Speed;
	        else if (fmmSensorUnit == "dbar")
				ret = SensorUnit.Pressure_dbar;
	        else if (fmmSensorUnit.ToLower() == "kpa")
		        ret = SensorUnit.Pressure_kPa;
	        else if (fmmSensorUnit == "")
		        ret = SensorUnit.ADCValue;

			return ret;
        }
    }
}
