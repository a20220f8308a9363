namespace Suite.Device.Interfaces
{
	/// <summary>
	/// Per-type state a sensor carries (LightSensorSpecific for light sensors); callers cast it to
	/// the concrete class.
	/// </summary>
	public interface ISensorSpecific
	{
	}
}
