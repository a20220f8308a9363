/*
 * Finds motor controllers on the serial ports and builds one MotorDevice per controller channel.
 * FindDevices keeps the ports that can be opened and whose names pass a filter, then EnumeratePort
 * opens each port at 115200 baud and sends a probe. It then reads the device details and channel 1
 * settings, and for each channel the axis, LED color and speed settings. Every query goes through
 * ExecuteCommand, which locks on deviceUtils._monitor. Each query builds JSON with CommandBuilder
 * and parses the reply with CommandReader; an empty or null reply yields null. A port that
 * produced devices stays open and is shared by those devices and by the Communicator; otherwise it
 * is closed.
 */
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.QuavaRix.Driver;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Media;


namespace Suite.Device.QuavaRix
{
    public class MotorDeviceEnumerator : IDeviceEnumerator
    {
        static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Performs the actual serial exchange; its _monitor object serializes all commands sent by
        /// this enumerator.
        /// </summary>
        DeviceUtils deviceUtils;
        /// <summary>
        /// Replaced for every port EnumeratePort tries, so after FindDevices it refers to the last
        /// port attempted.
        /// </summary>
        Communicator communicator;

        private bool _dummy = false;
        #region Init EventHandler with Dummy Device

        private bool DummyMotor { get; set; }

        #endregion Init EventHandler with Dummy Device

        #region public constructors

        /// <summary>
        /// Both constructors start with an empty Exceptions list and a new DeviceUtils; a call with
        /// no arguments binds to this overload, not the optional-argument one.
        /// </summary>
        public MotorDeviceEnumerator()
        {
            Exceptions = new List<string>();
            deviceUtils = new DeviceUtils();
        }

        public MotorDeviceEnumerator(bool dummy = false)
        {
            _dummy = dummy;
            DummyMotor = dummy;

            Exceptions = new List<string>();
            deviceUtils = new DeviceUtils();
        }

        #endregion public constructors

        #region Public Properties

        public List<string> Exceptions { get; set; }
        #endregion

        /// <summary>
        /// Probes every qualified port and gathers the motor devices of each controller found.
        /// </summary>
        public IEnumerable<ICOMDevice> FindDevices()
        {
            // Ports whose enumeration returns null are skipped, so with no controllers the result
            // is an empty list.
            var devices = new List<ICOMDevice>();
            foreach (var port in GetQualifiedPorts())
            {
                var portDevices = EnumeratePort(port);
                if (portDevices != null)
                {
                    devices.AddRange(portDevices);
                }
            }
            return devices;
        }

        #region private methods

        /// <summary>
        /// Port names are lower-cased before the substring test, so the exclusion ignores case.
        /// </summary>
        private List<string> GetQualifiedPorts()
        {
            var temp = GetAvailableSerialPorts();
            var portName = "";
            var qualifiedPorts = new List<string>();

            foreach (var result in temp)
            {
                if (!result.ToLower().Contains("intel"))                
                {
                    qualifiedPorts.Add(result);
                    Log.Info("Port found: " + result);
                }
            }

            return qualifiedPorts;
        }

        /// <summary>
        /// Test-opens and closes each port name so that only ports which can be opened now are
        /// returned. A port held by another process throws UnauthorizedAccessException and is
        /// dropped silently; any other failure is logged and the port is dropped too.
        /// </summary>
        public List<string> GetAvailableSerialPorts()
        {
            var ports = new List<string>();

            foreach (string s in SerialPort.GetPortNames())
            {
                try
                {
                    using (SerialPort port = new SerialPort(s))
                    {
                        port.Open();
                        port.Close();
                    }

                    ports.Add(s);
                }
                catch (UnauthorizedAccessException)
                {
                    // skip this port
                }
                catch (Exception exception)
                {
                    Log.Error($"Error with port {s}: {exception.Message}");
                }
            }

            return ports;
        }

        static SerialPort sharedSerialPort;

        SerialPorts _serialPorts;
        /// <summary>
        /// Creates the SerialPorts instance on first use with 19200 baud, no parity, 8 data bits
        /// and one stop bit, then returns the same cached instance.
        /// </summary>
        private SerialPorts GetSerialPorts()
        {
            if (_serialPorts == null)
            {
                _serialPorts = new SerialPorts(19200, Parity.None, 8, StopBits.One);
            }
            return _serialPorts;
        }

        /// <summary>
        /// Returns null when the port cannot be opened or neither attempt yields devices. If an
        /// exception is thrown after the list is created, the partly filled list is returned and
        /// the port stays open.
        /// </summary>
        private List<MotorDevice> EnumeratePort(string portName)
        {
            List<MotorDevice> motorDevices = null;
            SerialPort _port = null;

            Log.Info(string.Format("Enumerating port {0}", portName));

            try
            {
                _port = new SerialPort(portName);

                //port settings
                _port.BaudRate = 115200;
                _port.DataBits = 8;
                _port.Parity = Parity.None;
                _port.StopBits = StopBits.One;
                _port.Handshake = Handshake.None;
                _port.RtsEnable = true;
                _port.DtrEnable = true;
                _port.Open();
                // Clears bytes left in the buffers so that the first reply read belongs to the
                // probe.
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();


                // Two attempts at most; an attempt that fails the probe, gets no device package or
                // no channel 1 settings falls through to the next one.
                var reTry = 2;
                // Created before probing so that the channel-to-axis mapping can be filled while
                // channels are read.
                communicator = new Communicator(_port);
                while (reTry > 0)
                {
                    reTry--;

                    if (IsBriteZaDevice(_port))
                    {
                        var devPackage = GetDevicePackage(_port);
                        if (devPackage != null)
                        {
                            // Channel 1 settings act as a readiness check: no reply means the
                            // whole attempt is retried.
                            var settingsPackage = GetSettingsPackage(_port, 1);
                            if (settingsPackage == null)
                            {
                                continue;
                            }


                            // Each version needs three elements; a shorter array throws
                            // IndexOutOfRangeException, which the first catch logs.
                            var firmwareVersion = new Version(devPackage.getfwversion[0], devPackage.getfwversion[1], devPackage.getfwversion[2]);
                            var fwVersion = new Version(devPackage.getfwversion[0], devPackage.getfwversion[1], devPackage.getfwversion[2]);
                            var hwVersion = new Version(devPackage.gethwversion[0], devPackage.gethwversion[1], devPackage.gethwversion[2]);

                            var deviceInfo = new DeviceInfo(fwVersion, hwVersion, devPackage.getserial);

                            motorDevices = new List<MotorDevice>();

                            // The count arrives as a float and is truncated, so 2.0 gives two
                            // channels; 0 gives an empty list and leaves the port open.
                            var channelCount = (int)devPackage.getchannelcount[0];
              
                            // Channels are numbered from 1, matching the channel argument of every
                            // package.
                            for (int i = 1; i <= channelCount; i++)
                            {
                                MotorDevice device = null;
                                MotorAxis axis = MotorAxis.Unknown;
                                ChannelAxisPackage deviceAx = GetChannelAxisPackage(_port, i);

                                if (deviceAx != null)
                                {
                                    // The axis is the reply's second element cast to MotorAxis;
                                    // without a reply it stays Unknown.
                                    axis = (MotorAxis)deviceAx.getaxis[1];
                                }
             

                                SolidColorBrush motorLedColor = null;
                                ChannelLedColorPackage deviceLedColorChannel = GetChannelLedColorPackage(_port, i);
                                if (deviceLedColorChannel != null)
                                {
                                    // Each component is an on/off flag, so a reply of [ch,1,0,1]
                                    // gives the color (255,0,255).
                                    var colorAssignment = System.Windows.Media.Color.FromRgb(
                                        (deviceLedColorChannel.get_RGB[1] == 1) ? (byte)255 : (byte)0,
                                        (deviceLedColorChannel.get_RGB[2] == 1) ? (byte)255 : (byte)0,
                                        (deviceLedColorChannel.get_RGB[3] == 1) ? (byte)255 : (byte)0
                                        );
                                    motorLedColor = new SolidColorBrush(colorAssignment);
                                }



                                // The first axis recorded for a channel number is kept; later ones
                                // are ignored.
                                if (!communicator.ChannelAxisMapping.ContainsKey(i))
                                    communicator.ChannelAxisMapping.Add(i, axis);

                                // Every device of this controller shares the same open port and
                                // communicator; the raw RGB reply, or null, is handed over as
                                // well.
                                device = new MotorDevice(_port, deviceInfo, 1, i, axis, deviceLedColorChannel?.get_RGB, communicator);
                                if (motorLedColor != null)
                                {
                                    device.MotorLed = motorLedColor;
                                }


                                var settingsPackageChannel = GetSettingsPackage(_port, i);
	
                                // The reply value is rounded to two decimals and scaled by 1000:
                                // 0.256 becomes 0.26 and then 260. With no reply the value is 0.
                                double vel = settingsPackageChannel == null ? 0 : Math.Round(settingsPackageChannel.get_speed[1], 2) * 1000;
                                double accel = settingsPackageChannel == null ? 0 : Math.Round(settingsPackageChannel.get_acceleration[1], 2) * 1000;

       

                                // Values under the device minimum are replaced by its defaults;
                                // these are written to the device and also used for SetSpeeds.
                                if (accel < device.AccelerationMinimum)
                                {
                                    device.Acceleration = device.AccelerationDefault;
                                    accel = device.Acceleration;
                                }
                                if (vel < device.VelocityMinimum)
                                {
                                    device.Velocity = device.VelocityDefault;
                                    vel = device.Velocity;
                                }
                                // The doubles are truncated to long, and velocity is passed before
                                // acceleration.
                                device.SetSpeeds((long)vel, (long)accel);

                                motorDevices.Add(device);

                                string info = String.Format("Initialized device {0} fw: {1} hw: {2}", device.Name, deviceInfo.FwVersion, deviceInfo.HwVersion);

                                Log.Info(info);
                            }

                            // Leaves the retry loop once every channel is built.
                            break;
                        }
                    }
                }
            }
            catch (IndexOutOfRangeException ex1)
            {
                // Both handlers only log, and each lets the finally block decide whether the port
                // is closed.
                Log.Error("Error ocurred while enumerating BriteZa devices." + ex1.ToString());
            }
            catch (Exception ex)
            {
                Log.Error("Error ocurred while enumerating BriteZa devices." + ex.ToString());
            }
            finally
            {
                // The port is closed only when no device list exists, because devices built from
                // it keep using it.
                if (motorDevices == null && _port != null)
                {
                    if (_port.IsOpen)
                    {
                        Log.Info("################### Closing serial port.################");
                        _port.Handshake = Handshake.None;
                        _port.Close();
                        Log.Info(string.Format("Enumerating port {0} is open? {1}, Handshake is {2}", portName, _port.IsOpen, _port.Handshake.ToString()));
                    }
                }

                Log.Info(string.Format("Enumerating port {0} is open? {1}, Handshake is {2}", portName, _port.IsOpen, _port.Handshake.ToString()));
            }

            return motorDevices;
        }

        /// <summary>
        /// Counts as a controller when the short getdevicename probe gets a non-empty reply that
        /// CommandReader accepts; the parsed package itself is discarded.
        /// </summary>
        private bool IsBriteZaDevice(SerialPort port)
        {
            var status = false;
            var portName = port.PortName;
            var command = "";
            
                // An empty command is sent first; its reply is overwritten by the probe's reply.
                var response = ExecuteCommand(port, 2000, command);
            using (var commandBuilder = new CommandBuilder())
            {

                command = commandBuilder.DummyGetDeviceDetailsCommand();
                response = ExecuteCommand(port, 2000, command);
                if (response != null && response.Length > 0)
                {
                    using (var commandReader = new CommandReader())
                    {
                        commandReader.Reader(typeof(DevicePackage), response);

                        status = true;
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// This and the three readers below share one pattern: build the command, wait up to 2000
        /// ms, and parse a non-empty reply into the matching package, otherwise return null.
        /// </summary>
        private DevicePackage GetDevicePackage(SerialPort port)
        {
            DevicePackage packageResult = null;

            var commandBuilder = new CommandBuilder();
            var command = commandBuilder.GetDeviceDetailsCommand();
            var response = ExecuteCommand(port, 2000, command);
            if (response != null && response.Length > 0)
            {
                using (var commandReader = new CommandReader())
                {
                    packageResult = (DevicePackage)commandReader.Reader(typeof(DevicePackage), response);
                }
            }

            return packageResult;
        }

        private ChannelAxisPackage GetChannelAxisPackage(SerialPort port, int channel)
        {
            ChannelAxisPackage packageResult = null;

            var commandBuilder = new CommandBuilder();
            var command = commandBuilder.GetChannelAxisCommand(channel);
            var response = ExecuteCommand(port, 2000, command);
            if (response != null && response.Length > 0)
            {
                using (var commandReader = new CommandReader())
                {
                    packageResult = (ChannelAxisPackage)commandReader.Reader(typeof(ChannelAxisPackage), response);
                }
            }

            return packageResult;
        }

        private SettingsPackage GetSettingsPackage(SerialPort port, int channel)
        {
            SettingsPackage packageResult = null;

            var commandBuilder = new CommandBuilder();
            var command = commandBuilder.GetSettingsCommand(channel);
            var response = ExecuteCommand(port, 2000, command);
            if (response != null && response.Length > 0)
            {
                using (var commandReader = new CommandReader())
                {
                    packageResult = (SettingsPackage)commandReader.Reader(typeof(SettingsPackage), response);
                }
            }

            return packageResult;
        }

        private ChannelLedColorPackage GetChannelLedColorPackage(SerialPort port, int channel)
        {
            ChannelLedColorPackage packageResult = null;

            var commandBuilder = new CommandBuilder();
            var command = commandBuilder.GetChannelLedColorCommand(channel);
            var response = ExecuteCommand(port, 2000, command);
            if (response != null && response.Length > 0)
            {
                using (var commandReader = new CommandReader())
                {
                    packageResult = (ChannelLedColorPackage)commandReader.Reader(typeof(ChannelLedColorPackage), response);
                }
            }

            return packageResult;
        }


        /// <summary>
        /// The lock lets only one exchange run at a time through this DeviceUtils; args is not
        /// passed on and the third argument is always null.
        /// </summary>
        private string ExecuteCommand(SerialPort port, int timeout, string command, params object[] args)
        {
            lock (deviceUtils._monitor)
            {
                return deviceUtils.ExecuteCommand(port, timeout, null, command);
            }
        }
        #endregion
    }
}
