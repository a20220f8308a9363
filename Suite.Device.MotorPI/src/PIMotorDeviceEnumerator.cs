/*
 * Finds MOTCON motor axes on serial ports. It lists COM ports through WMI Win32_PnPEntity names,
 * skips names containing "intel", opens a Communicator on each port and lets a MotorDevice for
 * each candidate axis run CheckIfAxisExists. Every device that passes is returned and shares its
 * port's communicator, while a port with no match is disconnected. GetSerialPorts lazily builds a
 * 19200 baud, 8 data bit, no parity, one stop bit SerialPorts object and acts as the gate for the
 * probe.
 */
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Interface;
using System.Collections.Generic;
using System.IO.Ports;
using System.Management;

namespace Suite.Device.MotorPI
{
    public class PIMotorDeviceEnumerator : IDeviceEnumerator
    {
        private SerialPorts _serialPorts;
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public PIMotorDeviceEnumerator()
        {
            Exceptions = new List<string>();
        }
        public IEnumerable<ICOMDevice> FindDevices()
        {
            List<ICOMDevice> devices = new List<ICOMDevice>();
            if (GetSerialPorts() != null)
            {

                // The candidate axes are tried in this order. Each MotorDevice constructor also
                // sets Axis, which starts a background axis save.
                MotorAxis[] axisControllersToTry =
                    {
                    MotorAxis.X,
                    MotorAxis.Y,
                    MotorAxis.Z,
                    MotorAxis.Disabled,
                    MotorAxis.Unknown
                    };

                // Probe all ports for MOTCON axis controller
                foreach (string port in GetQualifiedPorts())
                {
                    Log.Info("MotorDeviceEnumerator: enumerate port: " + port);
                    Communicator communicator = new Communicator(port);
                    communicator.Connect();

                    if (communicator.IsConnected)
                    {
                        bool add_port = false;
                        foreach (MotorAxis axis in axisControllersToTry)
                        {
                            // All devices for a port share one communicator. CheckIfAxisExists
                            // compares the controller's reported axis with each candidate, and
                            // Unknown passes on a two-part reply.
                            MotorDevice motorDevice = new MotorDevice(communicator, axis);

                            if (motorDevice.CheckIfAxisExists(communicator.ID))
                            {
                                devices.Add(motorDevice);
                                add_port = true;
                            }
                        }
                        // A port with at least one device stays open, because those devices keep
                        // using its communicator.
                        if (!add_port)
                        {
                            communicator.Disconnect();
                        }
                    }
                }
            }
            else
            {
                Log.Warn("Failed to initialize motor serial ports.");
            }
            return devices;
        }

        public List<string> Exceptions { get; set; }

        private List<string> GetQualifiedPorts()
        {
            // http://msdn.microsoft.com/en-us/library/aa394219.aspx - Win32_serial port
            ManagementScope connectionScope = new ManagementScope();
            connectionScope.Path = new ManagementPath(@"\\.\ROOT\cimv2");

            ObjectQuery objectQuery =
                new ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE Name LIKE '%(COM%'");

            var managementObjectSearcher =
                new ManagementObjectSearcher(connectionScope, objectQuery);

            ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();

            // parse port from - Name XXXXXXXXX (COMx)
            string port_str = "";
            List<string> ports_list = new List<string>();
            foreach (ManagementObject o in managementObjectCollection)
            {
                string s = o["Name"].ToString();
                // The check ignores case, so any name containing "Intel" in any capitalization is
                // skipped.
                if (s.ToLower().Contains("intel"))
                {
                    continue;
                }

                Log.Info("EnumerateDevices - Name: " + s);
                int iposQEnd = s.IndexOf("(COM");

                if (iposQEnd != -1)
                {
                    // Takes the text between "(" and the next ")". Example: "USB Serial Port
                    // (COM3)" gives "COM3".
                    int distanceFromiposQEnd = s.IndexOf(")", iposQEnd);
                    port_str = s.Substring(iposQEnd + 1, distanceFromiposQEnd - iposQEnd - 1);

                    if (port_str != null && port_str != "")
                        ports_list.Add(port_str);
                    Log.Info("Port found: " + port_str);
                }
            }

            return ports_list;
        }


        private ICOMDevice LookForMotorAxisOnPort(ICommunicator communicator, MotorAxis axis)
        {
            if (communicator != null)
            {
                MotorDevice motorDevice = new MotorDevice(communicator, axis);

                if (motorDevice.CheckIfAxisExists(((Communicator)communicator).ID))
                {
                    return motorDevice;
                }
            }
            return null;
        }

        private SerialPorts GetSerialPorts()
        {
            if (_serialPorts == null)
            {
                // Created on the first call and reused afterwards.
                _serialPorts = new SerialPorts(baudRate: 19200, parity: Parity.None, dataBits: 8, stopBits: StopBits.One);
            }
            return _serialPorts;
        }
    }
}
