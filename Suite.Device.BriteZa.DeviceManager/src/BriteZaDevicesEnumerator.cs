using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Suite.Device.Interfaces;
using Suite.Device.BriteZa.Multimeter;

namespace Suite.Device.BriteZa.DeviceManager
{
    /// <summary>
    /// Holds the amplifiers the service owns, found by the serial driver's enumerator: every port at
    /// construction and on a discovery request, one port when the port monitor reports it. A device
    /// found again under a known serial replaces the old one, whose port is closed.
    /// </summary>
    public class BriteZaDevicesEnumerator : IDeviceEnumerator
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly MultimeterDeviceEnumerator enumerator;
        private readonly UpdateDeviceSensor addDeviceDelegate;
        private readonly List<MultimeterDevice> devices = new List<MultimeterDevice>();

        public List<string> Exceptions { get; set; } = new List<string>();

        public BriteZaDevicesEnumerator(UpdateDeviceSensor updateDelegate, UpdateDeviceSensor addDeviceDelegate)
        {
            enumerator = new MultimeterDeviceEnumerator(updateDelegate);
            this.addDeviceDelegate = addDeviceDelegate;
            DeviceDiscovery();
        }

        public IEnumerable<ICOMDevice> FindDevices()
        {
            return GetDevices();
        }

        public IEnumerable<ICOMDevice> GetDevices()
        {
            lock (devices)
            {
                return devices.ToList();
            }
        }

        public IList<IDAQDevice> GetDaqDevices()
        {
            lock (devices)
            {
                return devices.Cast<IDAQDevice>().ToList();
            }
        }

        public void DeviceDiscovery()
        {
            AddDevices(enumerator.FindDevices());
        }

        /// <summary>
        /// A port that a known amplifier already owns is left alone.
        /// </summary>
        public void DeviceDiscoverySpecific(string port)
        {
            lock (devices)
            {
                if (devices.Any(d => d.ConnectionPort == port))
                {
                    return;
                }
            }
            AddDevices(enumerator.FindDevices(port));
        }

        public void RemoveDevice(string serial)
        {
            lock (devices)
            {
                devices.RemoveAll(d => d.SerialNumber == serial);
            }
        }

        private void AddDevices(IEnumerable<ICOMDevice> found)
        {
            foreach (MultimeterDevice device in found ?? Enumerable.Empty<ICOMDevice>())
            {
                lock (devices)
                {
                    foreach (var old in devices.Where(d => d.SerialNumber == device.SerialNumber))
                    {
                        old.StopIOBackground();
                        old.ShutdownDevice();
                    }
                    devices.RemoveAll(d => d.SerialNumber == device.SerialNumber);
                    devices.Add(device);
                }
                Log.Info($"Found {device.Name} on {device.ConnectionPort}");
                addDeviceDelegate?.Invoke(device.SerialNumber, 0);
            }
        }
    }
}
