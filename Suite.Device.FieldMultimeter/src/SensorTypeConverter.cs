/*
 * Turns a sensor type name, given as the string form of an FmmSensorType value, into the suite's
 * SensorType by comparing it with each member's ToString in turn and keeping the first match.
 */
using Suite.Device.Enums;

namespace Suite.Device.FieldMultimeter
{
    /// <summary>
    /// The class holds no state, so calls need no setup or order.
    /// </summary>
    public static class SensorTypeConverter
    {
        /// <summary>
        /// Matches the enum name strings exactly and case-sensitively; any name not listed,
        /// including null, maps to Invalid.
        /// </summary>
        public static SensorType ConvertFromFmmSensorType(string fmmSensorType)
        {
	        // None and Invalid are checked explicitly but end up the same as the default.
	        var ret = SensorType.Invalid;
	        // String == compares ordinally, so "Oxygen" yields O2 while "oxygen" or " Oxygen"
	        // passes every branch; several targets differ from their source names, such as Speed
	        // to Velocity, Specialized to Other and AUX to Analog.
	        if (fmmSensorType == FmmSensorType.None.ToString())
		        ret = SensorType.Invalid;
	        else if (fmmSensorType == FmmSensorType.Invalid.ToString())
		        ret = SensorType.Invalid;
	        else if (fmmSensorType == FmmSensorType.AUX.ToString())
		        ret = SensorType.Analog;
	        else if (fmmSensorType == FmmSensorType.Oxygen.ToString())
		        ret = SensorType.O2;
	        else if (fmmSensorType == FmmSensorType.Temperature.ToString())
		        ret = SensorType.Temperature;
	        else if (fmmSensorType == FmmSensorType.Sulfide.ToString())
		        ret = SensorType.Sulf;
	        else if (fmmSensorType == FmmSensorType.Nitrate.ToString())
		        ret = SensorType.NO3;
	        else if (fmmSensorType == FmmSensorType.Potentiometric.ToString())
		        ret = SensorType.Potentiometric;
	        else if (fmmSensorType == FmmSensorType.pH.ToString())
		        ret = SensorType.pH;
	        else if (fmmSensorType == FmmSensorType.Redox.ToString())
		        ret = SensorType.Redox;
	        else if (fmmSensorType == FmmSensorType.Specialized.ToString())
		        ret = SensorType.Other;
	        else if (fmmSensorType == FmmSensorType.Field.ToString())
		        ret = SensorType.Field;
	        else if (fmmSensorType == FmmSensorType.Conductivity.ToString())
		        ret = SensorType.Conductivity;
	        else if (fmmSensorType == FmmSensorType.Speed.ToString())
		        ret = SensorType.Velocity;
	        else if (fmmSensorType == FmmSensorType.Pressure.ToString())
		        ret = SensorType.Pressure;

            // A FmmSensorType member with no branch here returns Invalid.
            return ret;
        }
    }
}
