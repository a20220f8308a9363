using Suite.Device.Enums;
using System.Collections.Generic;

namespace Suite.Device.Multimeter.Converter
{
	/// <summary>
	/// Converts Multimeter sensor types to internal sensor types.
	/// </summary>
	internal class SensorTypeConverter
	{
		private static Dictionary<Enums.SensorType, Suite.Device.Enums.SensorType> _sensorTypes;

		#region Public Properties

		/// <summary>
		/// Sensor type dictionary.
		/// </summary>
		public static Dictionary<Enums.SensorType, Suite.Device.Enums.SensorType> SensorTypes
		{
			get
			{
				// The table is built on first access.
				if (_sensorTypes == null)
				{
					_sensorTypes = new Dictionary<Enums.SensorType, Suite.Device.Enums.SensorType>();
					_sensorTypes.Add(Enums.SensorType.OxygenSensor, Suite.Device.Enums.SensorType.O2);
					_sensorTypes.Add(Enums.SensorType.PHSensor, Suite.Device.Enums.SensorType.pH);
					_sensorTypes.Add(Enums.SensorType.SulfidSensor, Suite.Device.Enums.SensorType.Sulf);
					_sensorTypes.Add(Enums.SensorType.RedoxSensor, Suite.Device.Enums.SensorType.Redox);
					_sensorTypes.Add(Enums.SensorType.OtherSensor, Suite.Device.Enums.SensorType.Other);
					_sensorTypes.Add(Enums.SensorType.TemperatureSensor, Suite.Device.Enums.SensorType.Temperature);
				}
				return _sensorTypes;
			}
		}
		#endregion

		/// <summary>
		/// Converts Multimeter sensor type to internal sensor type.
		/// </summary>
		/// <param name="mmSensorType">Multimeter sensor type.</param>
		/// <returns>Internal sensor type.</returns>
		public static Suite.Device.Enums.SensorType Convert(Enums.SensorType mmSensorType)
		{
			// PotentiometricSensor, InvalidSensor, NoSensor and Analog have no entry and map to
			// None. UpdateChannelSettings treats None as an empty channel unless the pre-amp is
			// NoPreAmp.
			if (SensorTypes.ContainsKey(mmSensorType))
			{
				return SensorTypes[mmSensorType];
			}
			return Suite.Device.Enums.SensorType.None;
		}
	}
}
