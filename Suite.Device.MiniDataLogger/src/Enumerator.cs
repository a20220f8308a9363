/*
 * Finds loggers by probing every serial port name the system reports. Each port is opened at
 * 115200 baud with 8 data bits, no parity and one stop bit, and gets up to two attempts. An
 * attempt runs an Abort that must be echoed, a product type check, and queries for run state,
 * channel setup, firmware and hardware versions and serial number; any failure spends the attempt,
 * and only the sample state may be missing. A successful port goes to a new Device, which is
 * connected and keeps the port open. Every other port is closed, and errors are swallowed so the
 * scan moves on.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Foundation;

namespace Suite.Device.MiniDataLogger
{
    public class Enumerator : IDeviceEnumerator
    {
        public Enumerator()
        {
            Exceptions = new List<string>();
        }

        /// <summary>
        /// Probes one port after another, and each failed Abort waits for a second of silence, so a
        /// port with no device costs a couple of seconds. Returns an empty list when no port
        /// answers.
        /// </summary>
        public IEnumerable<ICOMDevice> FindDevices()
        {
            List<Device> result = new List<Device>();
            string[] ports = SerialPort.GetPortNames();

            foreach (string portName in ports)
            {
                Device dev = EnumeratePort(portName);
                if (dev != null)
                {
                    result.Add(dev);
                }
            }

            return result;
        }

        /// <summary>
        /// Starts as an empty list; nothing in this class adds to it.
        /// </summary>
        public List<string> Exceptions { get; set; }

        /// <summary>
        /// Returns a connected Device, or null when both attempts fail or anything throws.
        /// </summary>
        private Device EnumeratePort(string portName)
        {
            Device result = null;
           SerialPort port = null;

            try
            {
                port = new SerialPort(portName);
                port.BaudRate = 115200;
                port.DataBits = 8;
                port.Parity = Parity.None;
                port.StopBits = StopBits.One;

                port.Open();
                port.DiscardInBuffer();
                port.DiscardOutBuffer();

                // Each failed step spends one of the two attempts through continue and starts over
                // from Abort; a second failure gives up on the port.
                int abortTries = 2;
                while (abortTries > 0)
                {
                    abortTries--;
                    if (DeviceUtils.Abort(port))
                    {
                        // The product query is always sent first. When License.IsLicenseInternal
                        // is true, a device with any other product type is still accepted if the
                        // remaining queries succeed.
                        if (!IsMiniDataLogger(port) && !License.IsLicenseInternal)
                        {
                            continue;
                        }

                        DeviceStateInfo stateInfo = GetStateInfo(port);
                        if (stateInfo == null)
                        {
                            continue;
                        }

                        DaqInfo daqInfo = GetDaqInfo(port);
                        if (daqInfo == null)
                        {
                            continue;
                        }

                        Version fwVersion = GetFwVersion(port);
                        if (fwVersion == null)
                        {
                            continue;
                        }

                        Version hwVersion = GetHwVersion(port);
                        if (hwVersion == null)
                        {
                            continue;
                        }

                        int? serialNo = GetSerialNo(port);
                        if (serialNo == null)
                        {
                            continue;
                        }

                        // This result is not checked: an unreadable sample state yields NA instead
                        // of failing the attempt.
                        SampleStateInfo sampleStateInfo = GetSampleStateInfo(port);

                        DeviceInfo info = new DeviceInfo(fwVersion, hwVersion, serialNo.Value);
                        result = new Device(port, info, stateInfo, daqInfo, sampleStateInfo);
                        // result is set before Connect, so if Connect throws, the exception is
                        // swallowed, the finally leaves the port open and the device is still
                        // returned.
                        result.Connect();
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Only a port that didn't become a Device is closed; a successful port stays open
                // for the Device holding it.
                if (result == null && port != null && port.IsOpen)
                {
                    port.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Reads only the state word from the first line of the GETSTATE reply; supply and storage
        /// are placeholders (NA and zero). An unknown word gives null, which fails the attempt.
        /// </summary>
        private DeviceStateInfo GetStateInfo(SerialPort port)
        {
            DeviceStateInfo info = null;
            IList<string> response = ExecuteCommand(port, 1, "GETSTATE");
            if(response != null && response.Count > 0)
            {
                DeviceStateInfo.State st;
                if(DeviceUtils.ParseState(response[0], out st))
                {
                    info = new DeviceStateInfo(st, new SupplyInfo(SupplyType.NA, BatteryState.NA, 0), new StorageInfo(0, 0));
                }
            }

            return info;
        }

       
    /// <summary>
    /// True only when the first reply line is exactly MINIDATALOGGER.
    /// </summary>
    private bool IsMiniDataLogger(SerialPort port)
        {
            bool verified = false;
            IList<string> response = ExecuteCommand(port, 1, "GETPRODUCTTYPE");
            if (response != null && response.Count > 0)
            {
                if (response[0] == "MINIDATALOGGER")
                {
                    verified = true;
                }
            }

            return verified;
        }

        /// <summary>
        /// Starts from NA and replaces it only on a recognised reply, so a failed query still
        /// yields a value.
        /// </summary>
        private SampleStateInfo GetSampleStateInfo(SerialPort port)
        {
            SampleStateInfo info = new SampleStateInfo(SampleStateInfo.SampleState.NA);
            IList<string> response = ExecuteCommand(port, 1, "GETSAMPLESTATE");
            if (response != null && response.Count > 0)
            {
                SampleStateInfo.SampleState st;
                if (DeviceUtils.ParseSampleState(response[0], out st))
                {
                   info = new SampleStateInfo(st);
                }
            }

            return info;
        }

        /// <summary>
        /// Asks for the channel count, sent as GETCHANNELCOUNT 0, and requires an integer below
        /// 100. It then queries each channel's sensor type, GETSENSORENABLE flag, GETPOLVOLTAGE
        /// value and GETSTOX settings, each sent as the command followed by 0 and the channel.
        /// Returns null only when the count is missing or out of range; failed per-channel queries
        /// give defaults instead.
        /// </summary>
        private DaqInfo GetDaqInfo(SerialPort port)
        {
            DaqInfo result = null;
            IList<string> response = ExecuteCommand(port, 1, "GETCHANNELCOUNT", 0);
            int channelCount;
            if (response != null && response.Count > 0 && int.TryParse(response[0], out channelCount) && channelCount < 100)
            {
                ChannelInfo[] channelInfos = new ChannelInfo[channelCount];
                for (int i = 0; i < channelCount; ++i)
                {
                    response = ExecuteCommand(port, 1, "GETSENSORTYPE", 0, i);
                    SensorType sensorType;
                    if(response == null || response.Count == 0 || !DeviceUtils.ParseSensorType(response[0], out sensorType))
                    {
                        // The first unreadable sensor type ends this loop and leaves that entry
                        // and all later channelInfos entries null, while the later loops still
                        // cover every channel.
                        break;
                    }

                    channelInfos[i] = new ChannelInfo(i, sensorType);
                }

                SensorEnable[] enableInfos = new SensorEnable[channelCount];
                for (int i = 0; i < channelCount; ++i)
                {
                    // The reply is 1 or 0, as Device.GetSensorEnable reads it. Other text gives
                    // false; no reply gives true.
                    response = ExecuteCommand(port, 1, "GETSENSORENABLE", 0, i);
                    if (response != null && response.Count > 0)
                    {
                        uint flag = 0;
                        uint.TryParse(response[0], out flag);
                        enableInfos[i] = new SensorEnable(i, flag == 1);
                    }
                    else
                    {
                        enableInfos[i] = new SensorEnable(i, true);
                    }
                }

                PolVoltageInfo[] polInfos = new PolVoltageInfo[channelCount];
                for (int i = 0; i < channelCount; ++i)
                {
                    response = ExecuteCommand(port, 1, "GETPOLVOLTAGE", 0, i);
                    if (response != null && response.Count > 0)
                    {
                        bool enabled = false;
                        double volts = 0;
                        // double.TryParse uses the current culture, so the reply's decimal
                        // separator must match it. Example: "0.6" gives enabled at 0.6 where '.'
                        // is the separator; an unparsable reply leaves 0 and the channel disabled.
                        double.TryParse(response[0], out volts);
                        if (volts != 0.0)
                        {
                            enabled = true;
                        }
                        polInfos[i] = new PolVoltageInfo(i, enabled, (float)volts);
                    }
                    else
                    {
                        polInfos[i] = new PolVoltageInfo(i, false, 0);
                    }
                }


                StoxInfo[] stoxInfos = new StoxInfo[channelCount];
                for (int channel = 0; channel < channelCount; ++channel)
                {
                    response = ExecuteCommand(port, 1, "GETSTOX", 0, channel);
                    if (response != null && response.Count > 0)
                    {
                        uint enable = 0;
                        uint linear = 0;
                        uint sampleInterval = 0;

                        // The reply holds three space-separated numbers: enable, linear and sample
                        // interval. Example: "1 0 60" gives enabled, linear 0, interval 60. Any
                        // other number of parts leaves all three at 0, and an unparsable part also
                        // becomes 0.
                        string[] parts = response[0].Split(' ');
                        if (parts.Length == 3)
                        {
                            uint.TryParse(parts[0], out enable);
                            uint.TryParse(parts[1], out linear);
                            uint.TryParse(parts[2], out sampleInterval);
                        }
                        bool enableBool;
                        // Only exactly 1 enables; 2 or any other value counts as disabled.
                        if (enable == 1)
                        {
                            enableBool = true;
                        }
                        else
                        {
                            enableBool = false;
                        }
                        stoxInfos[channel] = new StoxInfo(channel, enableBool, (int)linear, (int)sampleInterval);
                    }
                    else
                    {
                        stoxInfos[channel] = new StoxInfo(channel, false, 0, 0);
                    }
                }

                result = new DaqInfo(channelInfos, enableInfos, polInfos, stoxInfos);
            }

            return result;
        }

        /// <summary>
        /// Version.TryParse needs at least major.minor, so "3" fails while "3.1" or "3.1.2"
        /// succeeds; null fails the attempt.
        /// </summary>
        private Version GetFwVersion(SerialPort port)
        {
            Version version = null;
            IList<string> response = ExecuteCommand(port, 1, "GETVERSION");
            Version fwVersion;
            if (response != null && response.Count > 0 && Version.TryParse(response[0], out fwVersion))
            {
                version = fwVersion;
            }

            return version;
        }

        /// <summary>
        /// Parses the GETHWVERSION reply the same way GetFwVersion parses its reply.
        /// </summary>
        private Version GetHwVersion(SerialPort port)
        {
            Version version = null;
            IList<string> response = ExecuteCommand(port, 1, "GETHWVERSION");
            Version fwVersion;
            if (response != null && response.Count > 0 && Version.TryParse(response[0], out fwVersion))
            {
                version = fwVersion;
            }

            return version;
        }

        /// <summary>
        /// Returns null rather than a sentinel number on failure; any integer, including 0 or a
        /// negative one, is accepted.
        /// </summary>
        private int? GetSerialNo(SerialPort port)
        {
            int? serialNo = null;
            IList<string> response = ExecuteCommand(port, 1, "GETSERIALNO");
            int sn;
            if (response != null && response.Count > 0 && int.TryParse(response[0], out sn))
            {
                serialNo = sn;
            }

            return serialNo;
        }

        /// <summary>
        /// Discovery passes no cancellation token, so these queries end only on a reply, an error
        /// or a timeout.
        /// </summary>
        private IList<string> ExecuteCommand(SerialPort port, int timeout, string command, params object[] args)
        {
            return DeviceUtils.ExecuteCommand(port, timeout, null, command, args);
        }
    }
}
