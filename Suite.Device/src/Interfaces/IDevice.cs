/*
 * Describes a device reached as an ICOMDevice that also has an id, a name, a device type, sensors
 * looked up by channel number, and a calibration-push flag.
 */
using Suite.Device;
using System.Collections.Generic;
using Suite.Device.Sensors;
using Suite.Device.Enums;
using System.Xml.Serialization;
using Suite.Foundation;

namespace Suite.Device.Interfaces
{
	public interface IDevice : ICOMDevice
	{
		long Id { get; set; }
		IEnumerable<ISensor> Sensors { get; set; }
		string Name { get; set; }
		DeviceType DeviceType { get; set; }

		ISensor GetSensor(int channelNr);

		bool CanPushCalibrations { get; set; }
	}
}
