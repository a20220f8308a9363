using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;
using log4net;
using Suite.Device.Interfaces;
using Suite.Utilities;
using TelvaLio.Services;

namespace Suite.Device.FieldMultimeter
{
	/// <summary>
	/// Finds the field devices at the direct mode addresses and at the hosts the user added.
	/// </summary>
	public class FieldMultimeterDeviceEnumerator : IDeviceEnumerator
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private readonly List<string> _fieldHostList;
		private readonly int _timeout;

		public FieldMultimeterDeviceEnumerator(IEnumerable<string> fieldList, Dispatcher mainDispatcher, int timeout)
		{
			_fieldHostList = FieldDeviceSettings.FieldHostList;
			_fieldHostList.AddRange(fieldList);
			_timeout = timeout;
			Exceptions = new List<string>();
		}

		/// <summary>
		/// Hosts are asked in parallel; a host that does not answer gives no device and no message,
		/// one that answers with an error or an unsupported version is named in Exceptions.
		/// </summary>
		public IEnumerable<ICOMDevice> FindDevices()
		{
			var devices = new List<FieldMultimeterDevice>();
			Parallel.ForEach(_fieldHostList, host =>
			{
				var device = new FieldMultimeterDevice(host);
				try
				{
					device.Connect((TimeoutType)_timeout);
					lock (devices)
					{
						devices.Add(device);
					}
				}
				catch (TransportException)
				{
				}
				catch (VersionException versionException)
				{
					lock (Exceptions)
					{
						Exceptions.Add("The version of the Field Device (IP address: " + host + ") is not supported (" + versionException.Reason + ").\n");
					}
				}
				catch (ServiceException serviceException)
				{
					Log.Warn("Service exception occurred during enumeration of the Field Devices (IP address: " + host + ")", serviceException);
					lock (Exceptions)
					{
						Exceptions.Add("The Field Device (IP address: " + host + ") reported an error.\n");
					}
				}
			});

			return devices;
		}

		public List<string> Exceptions { get; set; }
	}
}
