namespace Suite.Device.Multimeter.Enums
{
	/// <summary>
	/// Type of sensors supported by micro-datalogger.
	/// </summary>
	public enum SensorType
	{
		/// <summary>
		/// Oxygen sensor for amperometric pre-amp.
		/// </summary>
		OxygenSensor = 0,

		/// <summary>
		/// Type K. 
		/// Temperature sensor for temperature measurement pre-amp.
		/// </summary>
		TemperatureSensor = 1,

		/// <summary>
		/// Sulfide sensor for amperometric pre-amp.
		/// </summary>
		SulfidSensor = 2,

		/// <summary>
		/// General purpose ion selective electrode.
		/// </summary>
		PHSensor = 3,

		/// <summary>
		/// This has no SensorTypeConverter entry, so it converts to the internal None type.
		/// </summary>
		PotentiometricSensor = 4,

		/// <summary>
		/// Redox sensor.
		/// </summary>
		RedoxSensor = 5,

		/// <summary>
		/// Other user-defined type of sensor.
		/// </summary>
		OtherSensor = 6,

		/// <summary>
		/// Invalid sensor.
		/// </summary>
		InvalidSensor = 7,

		/// <summary>
		/// No type sensor - shortcut and 50 Ohm resistors for 
		/// zero and span.
		/// </summary>
		NoSensor = 8,

		/// <summary>
		/// Analog also converts to None, as do InvalidSensor and NoSensor.
		/// </summary>
		Analog = 9,
	}
}
