/*
 * Discovers boards through one shared MultimeterWrapper and turns each into a MultimeterDevice
 * that starts its streaming timer at once. For each board it builds one MultimeterSensor per
 * channel, assigns that list to the device, and then reads every channel's settings. Sensors must
 * be assigned before UpdateChannelSettings runs, because that method finds the sensor by channel
 * number.
 */
using Suite.Device.Interfaces;
using Suite.Device.Multimeter.Wrapper;
using System.Collections.Generic;
using System.Globalization;

namespace Suite.Device.Multimeter
{
	/// <summary>
	/// Enumerates Multimeter devices.
	/// </summary>
	public class MultimeterDeviceEnumerator : IDeviceEnumerator
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of MultimeterDeviceEnumerator.
		/// </summary>
		public MultimeterDeviceEnumerator()
		{
			Exceptions = new List<string>();
		}
		#endregion

		#region IDeviceEnumerator members

		public IEnumerable<ICOMDevice> FindDevices()
		{
			var mmFound = new List<ICOMDevice> ();

			int deviceCount = 1;

			MultimeterWrapper comm;
			comm = new MultimeterWrapper();

			// get found multimeters
			foreach (MDevice mDevice in comm.FindDevices ()) {
				IList<ISensor> sensors = new List<ISensor>();
				MultimeterDevice device = new MultimeterDevice (comm, mDevice, true);
				// Ports are numbered from 1 in discovery order, giving "MMM 1", then "MMM 2".
				device.ConnectionPort = "MMM " + deviceCount.ToString(CultureInfo.InvariantCulture);
				// create sensors according to number of channels
				for (int i = 0; i < mDevice.GetNumberOfChannels (); i++) {
					sensors.Add(new MultimeterSensor(i,comm, mDevice.GetBoardNumber(), 0.0));
				}
				// Until this assignment, the device's timer ticks return early because Sensors is
				// still null.
				device.Sensors = sensors;
				for(var i=0;i<mDevice.GetNumberOfChannels();i++)
					device.UpdateChannelSettings (i);
				mmFound.Add (device);
				deviceCount++;
			}	
			return mmFound;
		}
		#endregion
		public List<string> Exceptions { get; set; }
	}
}
