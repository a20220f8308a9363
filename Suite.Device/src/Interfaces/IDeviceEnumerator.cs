/*
 * Finds available devices and holds a settable list of exception texts.
 */
namespace Suite.Device.Interfaces
{
	using System.Collections.Generic;

	public interface IDeviceEnumerator
	{
		IEnumerable<ICOMDevice> FindDevices();
		List<string> Exceptions { get; set; }
	}
}
