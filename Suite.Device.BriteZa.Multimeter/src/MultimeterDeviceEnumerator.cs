/*
 * Finds BriteZa multimeters on serial ports and turns each one that answers into a configured
 * MultimeterDevice. FindDevices takes candidate port names from GetQualifiedPorts, which uses a
 * WMI plug-and-play query or falls back to USB serial names where WMI is not implemented.
 * EnumeratePort opens each port at 115200 baud with RTS handshaking and queries the device. It
 * reads device details and active channels, adjusts analog-in channels 8 and 9 when the firmware
 * is recent enough, then fills in every sensor according to its channel number. The Get helpers
 * send one command through the shared DeviceUtils and parse the reply, returning null when nothing
 * comes back. A returned device keeps its port open and running; on any other outcome the port is
 * closed.
 */
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Device.BriteZa.Multimeter.Driver;
using static Suite.Device.BriteZa.Multimeter.Helpers.Stox;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Reflection;

namespace Suite.Device.BriteZa.Multimeter
{
    public class MultimeterDeviceEnumerator : IDeviceEnumerator
    {
        /// <summary>
        /// Passed unchanged into every MultimeterDevice this enumerator creates.
        /// </summary>
        private UpdateDeviceSensor updateSensorDelegate;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Builds the command strings sent to the device; shared by every query in this class.
        /// </summary>
        private CommandBuilder commandBuilder;
        /// <summary>
        /// Parses reply text into package objects; GetIPackage and GetIPackageFast create their own
        /// reader instead of using this one.
        /// </summary>
        private CommandReader commandReader;
        /// <summary>
        /// Performs the actual write-and-wait on the port for ExecuteCommand.
        /// </summary>
        private DeviceUtils deviceUtils;

        public IEnumerable<Device> Devices { get; }
        public List<string> Exceptions { get; set; }

        /// <summary>
        /// Only stores the delegate and creates the helpers; no port is touched until FindDevices
        /// is called.
        /// </summary>
        public MultimeterDeviceEnumerator(UpdateDeviceSensor _delegate)
        {
            this.updateSensorDelegate = _delegate;
            this.commandBuilder = new CommandBuilder();
            this.commandReader = new CommandReader();
            this.deviceUtils = new DeviceUtils();

        }
        private void Enumerate()
        {
            this.EnumerateAtRate(115200);
        }
        private void EnumerateAtRate(int baud)
        {
        }

        /// <summary>
        /// Returns a started device, or null when the port gives no usable replies or any exception
        /// is thrown. Null also tells the finally block to close the port.
        /// </summary>
        private MultimeterDevice EnumeratePort(string portName)
        {

            MultimeterDevice device = null;

            SerialPort port = null;
            Log.Info($"Enumerating port {portName}");

            try
            {
                // The port is set to 8 data bits, no parity, one stop bit and RTS/CTS handshaking
                // before Open, so every query below uses these settings.
                port = new SerialPort(portName);
                port.ErrorReceived += Port_ErrorReceived;
                port.BaudRate = 115200;
                port.DataBits = 8;
                port.Parity = Parity.None;
                port.StopBits = StopBits.One;
                port.Handshake = Handshake.RequestToSend;
                port.Open();
                // Clearing both buffers right after opening keeps bytes left over from before the
                // open from being read as the first reply.
                port.DiscardInBuffer();
                port.DiscardOutBuffer();

                // Gives the whole identify-and-configure sequence two passes: if any step returns
                // null, the loop runs once more; a successful build leaves through the break at
                // the end.
                int tries = 2;
                while (tries > 0)
                {
                    tries--;
                    // Succeeds for any non-empty reply to the device-details command. The next
                    // call sends that same command again to get the parsed package.
                    if (IsBriteZaDevice(port))
                    {
                        DevicePackage devPkg = GetDevicePackage(port);
                        if (devPkg != null)
                        {
                            ChannelsPackage channelPackage = GetChannelsPackage(port);
                            if (channelPackage != null)
                            {
                                // Firmware is compared as major.minor.build from the first three
                                // entries. For example, {1,0,599} is below 1.0.600, so analog-in
                                // stays off, while {1,0,600} is not below it and takes the else
                                // branch.
                                Version fwVersion = new Version(devPkg.getfwversion[0], devPkg.getfwversion[1], devPkg.getfwversion[2]);
                                Version fwVersionRequired = new Version(1, 0, 600);
                                bool isAnalogInAvailable = false;
                                AnalogInSettings analogIn1 = new AnalogInSettings();
                                AnalogInSettings analogIn2 = new AnalogInSettings();
                                if (fwVersion < fwVersionRequired)
                                {
                                    isAnalogInAvailable = false;
                                }
                                else
                                {
                                    // The OR keeps every flag bit the device reported and adds the
                                    // bits of 385, so no reported bit is ever cleared. The
                                    // modified flags are what the MultimeterDevice constructor
                                    // receives.
                                    int oldStyle = 385;
                                    int newStyle = devPkg.getchannelflags | oldStyle;
                                    devPkg.getchannelflags = newStyle;
                                    isAnalogInAvailable = true;
                                    // Each of these three queries can return null independently;
                                    // every use below checks the config for null, and the
                                    // activation reply is read with ?. so a missing reply counts
                                    // as not activated.
                                    AnalogChannelsPackage analogIn1Config = GetAnalogChannelsPackage(port, AnalogChannelsPackage.AnalogChannel.AnalogIn1);
                                    AnalogChannelsPackage analogIn2Config = GetAnalogChannelsPackage(port, AnalogChannelsPackage.AnalogChannel.AnalogIn2);
                                    ActivateAnalogInPackage activateAnalogInPackage = GetActivateAnalogInPackage(port);
                                    // Working copy of the active channel list; channels 8 and 9
                                    // are added or removed here and the result is written back
                                    // after both checks.
                                    int[] channelsArray = channelPackage.getactivechannels;
                                    // A value of 5 at index 1 marks channel 1 as present: no reset
                                    // needed, and channel 8 is added to the active list. A value
                                    // of 0 takes the next branch. Any other value, or a null
                                    // config, leaves analogIn1 at its defaults and the list
                                    // unchanged.
                                    if (analogIn1Config != null && analogIn1Config.getcommonsettings[1] == 5)
                                    {
                                        analogIn1.AnalogInChannelIsAvailableInFirmware = AnalogInChannelAvailableInFirmware.Yes;
                                        // The activation state is read from the first entry of the
                                        // activate-analog-in reply; a missing reply counts as not
                                        // activated.
                                        analogIn1.AnalogInIsChannelActivatedInFirmware = activateAnalogInPackage?.activateanalogin[0] == 1 ? true : false;
                                        // The settings object is attached to sensor 8 later, but
                                        // only when isAnalogInAvailable is true.
                                        analogIn1.DeviceResetRequired = false;
                                        analogIn1.analogInChannel = AnalogInChannel.Analog_In_Channel_1;
                                        
                                        // The check prevents duplicates: [1,2,6] becomes
                                        // [1,2,6,8], while [1,2,6,8] stays as it is.
                                        if (!channelsArray.Contains(8))
                                        {
                                            channelsArray = channelsArray.Concat(new[] { 8 }).ToArray();
                                        }
                                    }
                                    if (analogIn1Config != null && analogIn1Config.getcommonsettings[1] == 0)
                                    {
                                        // A value of 0 marks the channel as absent in firmware
                                        // with a device reset required, and removes channel 8 from
                                        // the active list.
                                        analogIn1.AnalogInChannelIsAvailableInFirmware = AnalogInChannelAvailableInFirmware.No;
                                        analogIn1.AnalogInIsChannelActivatedInFirmware = activateAnalogInPackage?.activateanalogin[0] == 1 ? true : false;
                                        analogIn1.DeviceResetRequired = true;
                                        analogIn1.analogInChannel = AnalogInChannel.Analog_In_Channel_1;
                                        
                                        var notChannelsArray = channelsArray.Contains(8);
                                        if (notChannelsArray)
                                        {
                                            // Where removes every 8, so [1,8,6] becomes [1,6].
                                            channelsArray = channelsArray.Where(val => val != 8).ToArray();
                                        }
                                    }
                                    // Same rules as for analog-in 1, applied to channel 9: 5 adds
                                    // it to the active list, 0 removes it and flags a reset.
                                    if (analogIn2Config != null && analogIn2Config.getcommonsettings[1] == 5)
                                    {
                                        analogIn2.AnalogInChannelIsAvailableInFirmware = AnalogInChannelAvailableInFirmware.Yes;
                                        analogIn2.AnalogInIsChannelActivatedInFirmware = activateAnalogInPackage?.activateanalogin[0] == 1 ? true : false;
                                        analogIn2.DeviceResetRequired = false;
                                        analogIn2.analogInChannel = AnalogInChannel.Analog_In_Channel_2;
                                        if (!channelsArray.Contains(9))
                                        {
                                            channelsArray = channelsArray.Concat(new[] { 9 }).ToArray();
                                        }
                                    }
                                    if (analogIn2Config != null && analogIn2Config.getcommonsettings[1] == 0)
                                    {
                                        analogIn2.AnalogInChannelIsAvailableInFirmware = AnalogInChannelAvailableInFirmware.No;
                                        analogIn2.AnalogInIsChannelActivatedInFirmware = activateAnalogInPackage?.activateanalogin[0] == 1 ? true : false;
                                        analogIn2.DeviceResetRequired = true;
                                        analogIn2.analogInChannel = AnalogInChannel.Analog_In_Channel_2;
                                        var notChannelsArray = channelsArray.Contains(9);
                                        if (notChannelsArray)
                                        {
                                            channelsArray = channelsArray.Where(val => val != 9).ToArray();
                                        }
                                    }

                                    // Writing the list back matters because the later per-sensor
                                    // checks for IsActive and for the channel-6 temperature type
                                    // read channelPackage.getactivechannels.
                                    channelPackage.getactivechannels = channelsArray;
                                }
                                // DeviceInfo gets the firmware version, the hardware version taken
                                // from the first three hardware entries, and the device serial.
                                Version fwVersion2 = new Version(devPkg.getfwversion[0], devPkg.getfwversion[1], devPkg.getfwversion[2]);
                                Version hwVersion = new Version(devPkg.gethwversion[0], devPkg.gethwversion[1], devPkg.gethwversion[2]);
                                DeviceInfo info = new DeviceInfo(fwVersion2, hwVersion, devPkg.getserial);
                                // The device takes over the open port here; from this point the
                                // finally block leaves the port open unless an exception resets
                                // device to null.
                                device = new MultimeterDevice(port, info, devPkg.getchannelflags, devPkg.getdevicename, updateSensorDelegate);
                                Log.Info($"Initialized device {device.Name} fw: {info.FwVersion} hw: {info.HwVersion}, ch.flags: {devPkg.getchannelflags}");

                                // Every sensor of the new device is configured in turn, and all
                                // queries go over the same port.
                                foreach (Sensor localSensor in device.Sensors)
                                {
                                    // Uses a 3000 ms timeout and may return null. The logging
                                    // block and the null-checked type decoding below both cope
                                    // with a missing package.
                                    SettingsPackage settingsPackage = GetSettingsPackage(port, localSensor.ChannelNumber);
                                    // For channels 8 and 9 the common sensor type set here is
                                    // replaced at the end of the iteration by the value decoded
                                    // from the settings package. The analog-in settings and Type
                                    // are kept.
                                    if (localSensor.ChannelNumber == 8)
                                    {
                                        (localSensor as MultimeterSensor).commonSensorType = BriteZaCommonSettingSensorType.analogin;
                                        (localSensor as MultimeterSensor).AnalogInChannelSettings = isAnalogInAvailable ? analogIn1 : null;
                                        (localSensor as MultimeterSensor).Type = SensorType.Analog;
                                    }
                                    if (localSensor.ChannelNumber == 9)
                                    {
                                        (localSensor as MultimeterSensor).commonSensorType = BriteZaCommonSettingSensorType.analogin;
                                        (localSensor as MultimeterSensor).AnalogInChannelSettings = isAnalogInAvailable ? analogIn2 : null;
                                        (localSensor as MultimeterSensor).Type = SensorType.Analog;
                                    }
                                    BriteZaCommonSettingSensorType commonSensorType;
                                    BriteZaSensorType deviceSensorTypeCode;

                                    // Only the log line is guarded. A null settingsPackage throws
                                    // here, is logged, and enumeration goes on with the defaults
                                    // below.
                                    try
                                    {
                                        if (settingsPackage.getcommonsettings.Length > 1 && settingsPackage.getchanneltype.Length > 1)
                                        {
                                            Log.Info("Found channel type for ch#: " + settingsPackage.getcommonsettings[0].ToString() + ", type: " + (BriteZaCommonSettingSensorType)settingsPackage.getcommonsettings[1] + " + " + (BriteZaChannelType)settingsPackage.getchanneltype[1]);
                                        }
                                        else
                                        {
                                            Log.Info("Could not determine channel and sensor type. Didn't receive valid SettingsPackage");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Error("ERROR INIT: ex: " + ex.ToString());
                                    }

                                    // Defaults used when the settings reply is missing, has null
                                    // arrays, or has only one entry; index 1 holds the type, as
                                    // the log line above shows.
                                    commonSensorType = BriteZaCommonSettingSensorType.not_present;
                                    deviceSensorTypeCode = BriteZaSensorType.None;
                                    
                                    if ((settingsPackage != null) && (settingsPackage.getcommonsettings != null) && (settingsPackage.getchanneltype != null))
                                    {
                                        if(settingsPackage.getcommonsettings.Length > 1)
                                        {
                                            commonSensorType = (BriteZaCommonSettingSensorType)settingsPackage.getcommonsettings[1];
                                        }
                                        if (settingsPackage.getchanneltype.Length > 1)
                                        {
                                            deviceSensorTypeCode = (BriteZaSensorType)settingsPackage.getchanneltype[1];
                                        }
                                    }

                                    (localSensor as MultimeterSensor).EepromChangedDelegate += device.UpdateSensorHandler;

                                    // These two calls run for every channel with a short 500 ms
                                    // timeout, so channels that do not answer add only half a
                                    // second each instead of three seconds.
                                    IPackage analogOutCalibratedPackage = GetIPackageFast(port, typeof(AnalogOutCalibratedPackage), this.commandBuilder.GetAnalogOutCalibratedCommand(localSensor.ChannelNumber), 500);
                                    IPackage analogOutModesPackage = GetIPackageFast(port, typeof(GetAnalogOutModesPackage), this.commandBuilder.GetAnalogOutModesCommand(localSensor.ChannelNumber), 500);

                                    // Each package is null-checked before use; a missing modes
                                    // reply leaves the calibration mode flags unset.
                                    if (analogOutCalibratedPackage != null)
                                    {
                                        (localSensor as MultimeterSensor).AnalogOutCalibrated = ((AnalogOutCalibratedPackage)analogOutCalibratedPackage).analogoutcal[1] == 0 ? false : true;
                                        // Calibration can only switch AnalogOut on. For channels 1
                                        // to 4 the channel package read below overwrites AnalogOut
                                        // again.
                                        if ((localSensor as MultimeterSensor).AnalogOutCalibrated == true)
                                        {
                                            (localSensor as MultimeterSensor).AnalogOut = true;
                                        }
                                        (localSensor as MultimeterSensor).AnalogOutOffset = ((AnalogOutCalibratedPackage)analogOutCalibratedPackage).analogoutcal[2];
                                        (localSensor as MultimeterSensor).AnalogOutSlope = ((AnalogOutCalibratedPackage)analogOutCalibratedPackage).analogoutcal[3];

                                        // The pressure and temperature calibration flags are read
                                        // only when a calibration reply came back, and each is
                                        // true only when its value at index 1 is exactly 1.
                                        if (analogOutModesPackage != null)
                                        {
                                            (localSensor as MultimeterSensor).AnalogOutPressureCal = ((GetAnalogOutModesPackage)analogOutModesPackage).analogout_usePcal[1] == 1 ? true : false;
                                            (localSensor as MultimeterSensor).AnalogOutTemperatureCal = ((GetAnalogOutModesPackage)analogOutModesPackage).analogout_useTcal[1] == 1 ? true : false;
                                        }
                                    }
                                    // Channels 1 to 4 are queried for serial, type and channel
                                    // data with the 3000 ms GetIPackage timeout.
                                    if (localSensor.ChannelNumber >= 1 && localSensor.ChannelNumber <= 4)
                                    {
                                        IPackage sensorSerialPackage = GetIPackage(port, typeof(SensorSerialPackage), commandBuilder.GetSensorSerialCommand(localSensor.ChannelNumber));
                                        IPackage sensorTypePackage = GetIPackage(port, typeof(SensorTypePackage), commandBuilder.GetSensorTypeCommand(localSensor.ChannelNumber));
                                        IPackage channelPackage2 = GetIPackage(port, typeof(ChannelPackage), commandBuilder.GetChannelCommand(localSensor.ChannelNumber));

                                        (localSensor as MultimeterSensor).SetSensorType((SensorTypePackage)sensorTypePackage);
                                        // The null-conditional chain skips the channel type when
                                        // the settings package or its array is missing, or has
                                        // fewer than two entries.
                                        if (settingsPackage?.getchanneltype?.Length > 1)
                                        {
                                            (localSensor as MultimeterSensor).SetChannelType(settingsPackage.getchanneltype[1]);
                                        }

                                        (localSensor as MultimeterSensor).UseTemperatureCompensation = true;
                                        (localSensor as MultimeterSensor).UseTemperatureCompensationSolubility = true;

                                        // A nonzero analogout[1] sets AnalogOut to true and zero
                                        // sets it to false, replacing whatever the calibration
                                        // step set.
                                        if(channelPackage2 != null)
                                        {
                                            (localSensor as MultimeterSensor).AnalogOut = ((ChannelPackage)channelPackage2).analogout[1] == 0 ? false : true;
                                        }

                                        // Only generic chemical sensors get STOX settings. When
                                        // there is no reply, a default StoxSettings is assigned
                                        // instead of null.
                                        if ((localSensor as MultimeterSensor).DeviceBriteZaSensorType == BriteZaSensorType.GenericSensor_GenericChemicalSensor)
                                        {
                                            StoxPackage stoxPackage = (StoxPackage)GetIPackage(port, typeof(StoxPackage), commandBuilder.GetStoxCommand(localSensor.ChannelNumber));
                                            StoxSettings stoxSettings = new StoxSettings();
                                            if(stoxPackage?.stox != null)
                                            {
                                                // Entries 1 and 2 are the on and off times in
                                                // seconds; the setting is active only when entry 3
                                                // equals 1.
                                                stoxSettings.OnTimeSeconds = stoxPackage.stox[1];
                                                stoxSettings.OffTimeSeconds = stoxPackage.stox[2];
                                                stoxSettings.IsActive = stoxPackage.stox[3] == 1 ? true : false;
                                            }
                                            (localSensor as MultimeterSensor).Stox = stoxSettings;
                                        }

                                        // The EEPROM package feeds the sensor's Eeprom, and the
                                        // serial number is then read from it.
                                        IPackage eep = GetIPackage(port, typeof(EepromPackage), commandBuilder.GetEepromCommand(localSensor.ChannelNumber));

                                        (localSensor as MultimeterSensor).SetEeprom((EepromPackage)eep);

                                        // The serial is zero-padded to six characters, so 1234
                                        // becomes "001234". A null value prints as an empty string
                                        // and therefore becomes "000000".
                                        long? serialNumber = (localSensor as MultimeterSensor).Eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_serial_no);
                                        (localSensor as MultimeterSensor).SerialNumber = serialNumber.ToString().PadLeft(6, '0');
                                    }
                                    else if (localSensor.ChannelNumber == 5)
                                    {
                                        // The optical channel 5 reads its EEPROM only when a reply
                                        // arrives; without one, SerialNumber is not assigned.
                                        IPackage eep = GetIPackage(port, typeof(EepromPackage), commandBuilder.GetEepromCommand(localSensor.ChannelNumber));
                                        if (eep != null)
                                        {
                                            (localSensor as MultimeterSensor).SetEepromOptical((EepromPackage)eep);

                                            // The raw optical serial number goes through
                                            // ConvertOptodeSerial before it is stored.
                                            long? serialNumber = (localSensor as MultimeterSensor).EepromOptical.ReadEepromFieldOptical(SensorOpticalEeprom.reg5_serial_no);
                                            string serialFinal = (localSensor as MultimeterSensor).ConvertOptodeSerial(serialNumber.ToString());
                                            (localSensor as MultimeterSensor).SerialNumber = serialFinal;
                                        }
                                    }
                                    else if (localSensor.ChannelNumber == 6)
                                    {
                                        (localSensor as MultimeterSensor).TemperatureType = (BriteZaTemperatureSensorTypes)int.Parse(channelPackage.gettemptype);
                                        (localSensor as MultimeterSensor).SerialNumber = "-1";
                                        // The temperature type comes from the channel package, and
                                        // int.Parse throws on non-numeric text, which sends the
                                        // whole device to the outer catch. If channel 6 is not
                                        // active, the type is reset to None.
                                        if (!channelPackage.getactivechannels.Contains(localSensor.ChannelNumber))
                                        {
                                            (localSensor as MultimeterSensor).TemperatureType = BriteZaTemperatureSensorTypes.None;
                                        }
                                    }
                                    else if (localSensor.ChannelNumber >= 8 && localSensor.ChannelNumber <= 9)
                                    {
                                        (localSensor as MultimeterSensor).SetChannelType(0x80);
                                        (localSensor as MultimeterSensor).RawUnit = SensorUnit.Volt;
                                        (localSensor as MultimeterSensor).Unit = SensorUnit.Volt;
                                        (localSensor as MultimeterSensor).Type = SensorType.Analog;
                                    }
                                    // This only ever sets IsActive to true; inactive channels keep
                                    // whatever value the sensor already had.
                                    if (channelPackage.getactivechannels.Contains(localSensor.ChannelNumber))
                                    {
                                        (localSensor as MultimeterSensor).IsActive = true;
                                    }

                                    (localSensor as MultimeterSensor).commonSensorType = commonSensorType;
                                    (localSensor as MultimeterSensor).BriteZaSensorType = deviceSensorTypeCode;
                                }

                                // For each generic chemical sensor, an extra MultimeterSensor is
                                // added whose first argument counts up from 10 and whose last
                                // argument is that sensor's channel. For example, chemical sensors
                                // on channels 2 and 3 add sensors built with 10 and 11.
                                IEnumerable<ISensor> cvSensors = device.Sensors.Where(s => (s as MultimeterSensor).DeviceBriteZaSensorType == BriteZaSensorType.GenericSensor_GenericChemicalSensor);
                                int numberOfSensors = device.Sensors.Count();
                                int counter = 10;

                                foreach (ISensor _cvSensor in cvSensors)
                                {
                                    ISensor sensor = new MultimeterSensor(counter++, 0, _cvSensor.ChannelNumber);
                                    // The collection is copied to a list, extended, and assigned
                                    // back as a new sequence on each pass.
                                    List<ISensor> templist = device.Sensors.ToList();
                                    templist.Add(sensor);
                                    device.Sensors = templist;
                                }
                                // The display name is the device-reported name followed by "
                                // BriteZa".
                                device.Name = $"{devPkg.getdevicename} {"BriteZa"}";
                                // Background I/O starts before the method returns; the break then
                                // ends the retry loop.
                                device.StartIOBackground();
                                break;
                            }
                        }
                    }
                }
            }
            catch (IndexOutOfRangeException ex)
            {
                // Every exception, whether index errors from short reply arrays or anything else,
                // is logged and turned into a null result so the port gets closed.
                Log.Error("Error ocurred while enumerating BriteZa devices." + ex.ToString());
                device = null;
            }
            catch (Exception ex)
            {
                Log.Error("Error ocurred while enumerating BriteZa devices." + ex.ToString());
                device = null;
            }
            finally
            {
                // The port is closed only when no device is returned, because a returned device owns
                // the port from then on.
                if (device == null)
                {
                    // The handshake is switched to None before Close, and the port state is logged
                    // both before and after.
                    if (port != null && port.IsOpen)
                    {
                        Log.Info($"################### Closing serial port.################");
                        port.Handshake = Handshake.None;
                        port.Close();
                        Log.Info($"Enumerating port {portName} is open? {port.IsOpen}, Handshake is {port.Handshake.ToString()}");
                    }
                }
                // Runs on every path, so the port's open state and handshake are logged whether or
                // not a device was returned.
                Log.Info($"Enumerating port {portName} is open? {port.IsOpen}, Handshake is {port.Handshake.ToString()}");
            }
            return device;
        }

        /// <summary>
        /// Only logs the error type and port name; any exception thrown while logging is swallowed
        /// so the handler itself never throws.
        /// </summary>
        private void Port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            try
            {
                string name = (sender as SerialPort)?.PortName;
                Log.Warn($"Serial port received an error. Event Type: {e.EventType}, Port:{name}");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ports are found through WMI by friendly name: entries named with "opto-f" or
        /// "communications port" are skipped, and the COM name is taken from the text inside the
        /// parentheses, so "BriteZa (COM7)" gives "COM7".
        /// </summary>
        private List<string> GetQualifiedPorts()
        {
            // Queries the local machine's cimv2 namespace for plug-and-play entities whose name
            // contains "BriteZa".
            ManagementScope scope = new ManagementScope(@"\\.\ROOT\cimv2");
            ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_PnPEntity WHERE Name LIKE '%BriteZa%'");

            Log.Debug("EnumerateDevices - step 3");

            ManagementObjectCollection objects;
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);

                // If WMI is not implemented, the code falls back to serial port names instead of
                // failing.
                objects = searcher.Get();
            }
            catch (NotImplementedException)
            {
                // No WMI on this platform (Mono): the USB serial ports stand for the plug-and-play
                // devices the query looks for, and the device query tells an amplifier apart.
                return SerialPorts.GetScannablePortNames().Where(p => p.Contains("ttyUSB") || p.Contains("ttyACM")).ToList();
            }

            Log.Debug("EnumerateDevices - step 4");
            string serialPort = "";
            List<string> ret = new List<string>();
            foreach (ManagementObject obj in objects)
            {
                // Names containing "opto-f" or "communications port" are skipped, whatever their
                // case, because the comparison uses the lower-cased name.
                string deviceName = obj["Name"].ToString();
                string deviceNameLower = deviceName.ToLower();
                if (!deviceNameLower.Contains("opto-f") && !deviceNameLower.Contains("communications port"))
                {
                    Log.Info($"EnumerateDevices - Name: " + deviceName);
                    // Tracing "BriteZa (COM7)": "(COM" is found at 8 and ")" at 13, so
                    // Substring(9, 4) gives "COM7". Names without "(COM" are logged but not added.
                    int index = deviceName.IndexOf("(COM");
                    if (index != -1)
                    {
                        int end = deviceName.IndexOf(")", index);
                        serialPort = deviceName.Substring(index + 1, end - index - 1);

                        if (serialPort != null && serialPort != "")
                        {
                            ret.Add(serialPort);
                        }
                        Log.Info($"Port found: " + serialPort);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Ports are probed one after another, each with its own open, queries and possible retry.
        /// Ports without a device are left out, so no matches give an empty list rather than null.
        /// </summary>
        public IEnumerable<ICOMDevice> FindDevices()
        {

            List<MultimeterDevice> retDevices = new List<MultimeterDevice>();

            List<string> ports = GetQualifiedPorts();

            foreach (string port in ports)
            {
                // Each call returns either a running device that owns its port or null with the
                // port closed.
                var device = EnumeratePort(port);
                if (device != null)
                    retDevices.Add(device);
            }
            return retDevices;
        }

        /// <summary>
        /// Returns null when the name is not among the qualified ports; List.Contains compares
        /// case-sensitively, so "com7" does not match "COM7". A qualified port with no device gives
        /// an empty list.
        /// </summary>
        public IEnumerable<ICOMDevice> FindDevices(string portName)
        {
            if (GetQualifiedPorts().Contains(portName))
            {
                List<MultimeterDevice> retDevices = new List<MultimeterDevice>();
                var device = EnumeratePort(portName);
                if (device != null)
                    retDevices.Add(device);

                return retDevices;
            }
            else
            {
                return null;
            }
        }

        /**
         * Request device specification - required for identifying a BriteZa device
         */
        private bool IsBriteZaDevice(SerialPort port)
        {
            // The reply is parsed, but the result is discarded. Any non-empty reply within 2000 ms
            // counts as a BriteZa device.
            bool isBriteZa = false;
            string serialPort = port.PortName;
            string cmdChannelSingle = this.commandBuilder.GetDeviceDetailsCommand();

            string buf = this.ExecuteCommand(port, 2000, cmdChannelSingle);
            
            if (buf != null && buf.Length > 0)
            {
                this.commandReader.Reader(typeof(DevicePackage), buf);

                isBriteZa = true;
            }


            return isBriteZa;

        }
        /// <summary>
        /// Sends the same device-details command as IsBriteZaDevice and keeps the parsed package,
        /// or null if the reply is empty.
        /// </summary>
        private DevicePackage GetDevicePackage(SerialPort port)
        {
            DevicePackage ret = null;

            string cmdChannelSingle = this.commandBuilder.GetDeviceDetailsCommand();
            string buf = this.ExecuteCommand(port, 2000, cmdChannelSingle);

            if (buf != null && buf.Length > 0)
            {
                ret = (DevicePackage)this.commandReader.Reader(typeof(DevicePackage), buf);
            }
            return ret;
        }
        /// <summary>
        /// Reads the active-channel list and temperature type used throughout the sensor loop, with
        /// a 2000 ms timeout.
        /// </summary>
        private ChannelsPackage GetChannelsPackage(SerialPort port)
        {
            ChannelsPackage ret = null;

            var cmdChannelSingle = this.commandBuilder.GetChannelsCommand();
            string buf = this.ExecuteCommand(port, 2000, cmdChannelSingle);

            if (buf != null && buf.Length > 0)
            {
                ret = (ChannelsPackage)this.commandReader.Reader(typeof(ChannelsPackage), buf);
            }
            return ret;
        }
        /// <summary>
        /// The activation reply is shared by both analog-in channels; a null result means both are
        /// treated as not activated.
        /// </summary>
        private ActivateAnalogInPackage GetActivateAnalogInPackage(SerialPort port)
        {
            ActivateAnalogInPackage ret = null;

            var cmdChannelSingle = this.commandBuilder.GetActivateAnalogChannelCommand();

            string buf = this.ExecuteCommand(port, 2000, cmdChannelSingle);

            if (buf != null && buf.Length > 0)
            {
                ret = (ActivateAnalogInPackage)this.commandReader.Reader(typeof(ActivateAnalogInPackage), buf);
            }
            return ret;
        }
        /// <summary>
        /// The channel argument selects which analog-in configuration is requested; the caller
        /// reads index 1 of the common settings.
        /// </summary>
        private AnalogChannelsPackage GetAnalogChannelsPackage(SerialPort port, AnalogChannelsPackage.AnalogChannel channel)
        {
            AnalogChannelsPackage ret = null;

            var cmdChannelSingle = this.commandBuilder.GetAnalogChannelCommand(channel);

            string buf = this.ExecuteCommand(port, 2000, cmdChannelSingle);

            if (buf != null && buf.Length > 0)
            {
                ret = (AnalogChannelsPackage)this.commandReader.Reader(typeof(AnalogChannelsPackage), buf);
            }
            return ret;

        }
        private CommonSettingsPackage GetCommonSettingsPackage(SerialPort port, int channel)
        {
            CommonSettingsPackage ret = null;

            var cmdChannelSingle = this.commandBuilder.GetCommonSettingsCommand(channel);
            var buf = this.ExecuteCommand(port, 2000, cmdChannelSingle);

            if (buf != null && buf.Length > 0)
            {
                ret = (CommonSettingsPackage)this.commandReader.Reader(typeof(CommonSettingsPackage), buf);
            }

            return ret;
        }
        private SettingsPackage GetSettingsPackage(SerialPort port, int channel)
        {
            SettingsPackage ret = null;

            var cmdChannelSingle = this.commandBuilder.GetSettingsCommand(channel);
            // Settings replies get 3000 ms, longer than the 2000 ms used for device and channel
            // queries.
            var buf = this.ExecuteCommand(port, 3000, cmdChannelSingle);

            if (buf != null && buf.Length > 0)
            {
                ret = (SettingsPackage)this.commandReader.Reader(typeof(SettingsPackage), buf);
                
                if(ret == null)
                {
                    Log.Error("Deserializing SettingsPackage failed: Package: "+ cmdChannelSingle);
                    // Only the first character of the received text is logged when parsing fails.
                    Log.Error("Received Data: " + buf[0].ToString());
                }
            }

            return ret;
        }
        private EepromPackage GetEepromPackage(SerialPort port, int channel)
        {
            EepromPackage ret = null;

            var cmdChannelSingle = this.commandBuilder.GetEepromCommand(channel);
            var buf = this.ExecuteCommand(port, 3000, cmdChannelSingle);

            if (buf != null && buf.Length > 0)
            {
                ret = (EepromPackage)this.commandReader.Reader(typeof(EepromPackage), buf);
            }

            return ret;
        }
        /// <summary>
        /// Fixed 3000 ms timeout, with a fresh CommandReader for each call; returns null on an
        /// empty reply, and the caller casts the result to the type it passed in.
        /// </summary>
        private IPackage GetIPackage(SerialPort port, Type pack, string _command)
        {
            IPackage pk = null;
            var cmdChannelSingle = _command;
            var buf = this.ExecuteCommand(port, 3000, cmdChannelSingle);

            if (buf != null && buf.Length > 0)
            {
                CommandReader commandReader = new CommandReader();
                pk = commandReader.Reader(pack, buf);
            }

            return pk;
        }
        /// <summary>
        /// Same as GetIPackage but with a caller-chosen timeout; used with 500 ms for the
        /// analog-out queries.
        /// </summary>
        private IPackage GetIPackageFast(SerialPort port, Type pack, string _command, int timeoutMs)
        {
            IPackage pk = null;
            var cmdChannelSingle = _command;
            var buf = this.ExecuteCommand(port, timeoutMs, cmdChannelSingle);
            if (buf != null && buf.Length > 0)
            {
                CommandReader commandReader = new CommandReader();
                pk = commandReader.Reader(pack, buf);
            }
            return pk;
        }
        /// <summary>
        /// Every query goes through here, passing null as the third argument to DeviceUtils along
        /// with the timeout and command.
        /// </summary>
        private string ExecuteCommand(SerialPort port, int timeout, string command, params object[] args)
        {
            return this.deviceUtils.ExecuteCommand(port, timeout, null, command, args);
        }
    }
}
