using System;
using Suite.Device.Interfaces;

namespace Suite.Device.Sensors
{
	/// <summary>
	/// Builds a sensor for a given sensor number when a saved configuration is loaded.
	/// </summary>
	public delegate ISensor LoadTimeFactory(int sensorNo);

	/// <summary>
	/// Registers a factory to that type
	/// </summary>
	public interface ISensorRegistrar
	{
		/// <summary>
		/// Associates typeId with the factory and the concrete sensor type it produces.
		/// </summary>
		void Register(string typeId, LoadTimeFactory factory, Type type);
	}
}
