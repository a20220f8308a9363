namespace Suite.Device.Multimeter.Enums
{
	/// <summary>
	/// Microdatalogger pre-amplifier types.
	/// </summary>
	public enum PreAmpType
	{
		/// <summary>
		/// Invalid pre-amplifier.
		/// </summary>
		InvalidPreAmp = -1,

		/// <summary>
		/// Amperometric pre-amplifier.
		/// </summary>
		AmperometricPreAmp = 0,

		/// <summary>
		/// Potentiometric pre-amplifier.
		/// </summary>
		PotentiometricPreAmp = 1,

		/// <summary>
		/// Temperature pre-amplifier.
		/// </summary>
		TemperaturePreAmp = 2,

		/// <summary>
		/// No pre-amplifier.
		/// </summary>
		NoPreAmp = 3,
	}
}
