/*
 * Declares scanning for DAQ and motor devices, each scan bounded by a timeout the caller passes
 * in, with error text exposed through Exceptions and HasExceptions.
 */
using System.Collections.Generic;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Interface;

namespace Suite.Infrastructure.Interfaces
{
	public interface IDevicesEnumerator
	{
		IEnumerable<IDAQDevice> ScanDaqDevices(int fieldMultimeterTimeout);

	    IEnumerable<IMotorDevice> ScanMotorDevices(int fieldMotorTimeout);

	    IEnumerable<IDAQDevice> InstantiateSpecificDevices(List<IDeviceEnumerator> deviceEnumerators);

		string Exceptions { get; set; }

		bool HasExceptions { get;  }
	}
}
