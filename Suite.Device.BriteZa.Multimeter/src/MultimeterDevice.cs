/*
 * Drives one serial-connected acquisition unit: the constructor turns a channel bit mask into
 * placeholder MultimeterSensor objects, and the timer started by StartIOBackground calls DoMeasure
 * every 990 ms. DoMeasure polls one data package, pushes averaged readings into the sensors looked
 * up by ChannelNumber, and then re-reads the settings of channels queued through
 * UpdateSensorHandler. Every serial request and reply passes through ExecuteCommand, which holds
 * _monitor, so timer ticks and the public setters for Stox, analog in and out, polarisation,
 * preamp, EEPROM and optode calibration send one command at a time on the shared port. Replies are
 * text that CommandReader parses into package types, and most setters only log whether the parse
 * produced an object. PauseDevice and ResumeDevice stop and restart the existing timer, while
 * ShutdownDevice, which the finalizer also calls, closes and disposes the port.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Timers;
using log4net;
using Newtonsoft.Json;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Device.BriteZa.Multimeter;
using Suite.Device.BriteZa.Multimeter.Driver;
using Suite.Device.BriteZa.Multimeter.Helpers;
using Suite.Utilities;
using Suite.Utilities.Helpers;

namespace Suite.Device.BriteZa.Multimeter
{
    /// <summary>
    /// Implements IDAQDevice over the one SerialPort handed to the constructor; ShutdownDevice
    /// closes and disposes that port. Members that don't apply to this hardware, such as
    /// ALoadQueue, InWord and OutWord, throw NotSupportedException.
    /// </summary>
    public class MultimeterDevice : IDAQDevice
    {
        /// <summary>
        /// Backing list for Sensors. The Sensors setter replaces it with a new List built from the
        /// assigned sequence, so a reference taken earlier keeps showing the old set after
        /// UpdateSensorSpecific adds or removes a Stox sensor.
        /// </summary>
        private IList<MultimeterSensor> _sensors;
        /// <summary>
        /// Created by StartIOBackground and set to null by StopIOBackground and Disconnect;
        /// PauseDevice and ResumeDevice only stop and restart the existing instance, and do nothing
        /// to it when it is null.
        /// </summary>
        private Timer _dataStreamTimer;
        /// <summary>
        /// Set true by StartIOBackground and read under stateMonitor at the start of every tick; a
        /// tick that finds it false returns before any serial traffic.
        /// </summary>
        private bool _isStreamingStarted;
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set to Started by StartIOBackground and ResumeDevice, to Stopped by StopIOBackground
        /// when a timer existed, and to Paused by PauseDevice; ResumeDevice leaves it unchanged
        /// when it returns early on a null port.
        /// </summary>
        public BriteZaDeviceState DeviceState;
        /// <summary>
        /// The port passed to the constructor, used by every command in this class. ShutdownDevice
        /// disposes it and sets the field to null, so a second ShutdownDevice call, for example the
        /// one from the finalizer, finds null and only logs.
        /// </summary>
        private SerialPort serialPort;
        public BriteZaEepromEventHandler eepromDelegate;
        private static readonly string TIMESTAMP_FORMAT = "yyyyMMddHHmmss";
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1);
        private UpdateDeviceSensor UpdateDeviceSensorDelegate;
        /// <summary>
        /// Guards only the read of _isStreamingStarted in DataStreamTimerElapsed. It is separate
        /// from _monitor, so checking the flag does not wait on a serial exchange that is in
        /// progress.
        /// </summary>
        private object stateMonitor = new object();
        /// <summary>
        /// Checked by StartIOBackground; it starts true, and since this class never assigns it
        /// again, every StartIOBackground call builds a timer.
        /// </summary>
        private bool startStreaming = true;
        /// <summary>
        /// Serialises each request and reply on the port: ExecuteCommand and ExecuteResetCommand
        /// both lock it. The lock covers one command, not a sequence, so a data poll from the timer
        /// can slip in between the writes of a multi-command method such as SetEeprom or
        /// SetEepromOptode.
        /// </summary>
        private readonly object _monitor = new object();
        private DeviceUtils deviceUtils;
        /// <summary>
        /// Reply timeout (3000) handed to DeviceUtils.ExecuteCommand by most callers, GetIPackage
        /// included; SetAnalogIn(bool) and GetSetActivateAnalogInPackage pass 2000 and
        /// CalibrateHighOptode passes 6000 instead.
        /// </summary>
        private int timeout = 3000;
        /// <summary>
        /// Parser shared by the setter methods; GetIPackage creates its own CommandReader for each
        /// call instead of using this one.
        /// </summary>
        private CommandReader commandReader;
        private CommandBuilder commandBuilder;
        private string displayChannelNumber = "";
        /// <summary>
        /// Channels whose settings UpdateSensorSpecific must read again, held without duplicates.
        /// The list is also its own lock: UpdateSensorHandler adds to it from any thread, and
        /// UpdateSensorSpecific holds the lock for the whole re-read, so a request that arrives
        /// meanwhile waits, lands in the list after it was cleared and is handled on the next tick.
        /// </summary>
        private List<int> channelsToUpdate = new List<int>();
        /// <summary>
        /// The mask SetSensors last used: bit 0 stands for channel 1, and so on up to bit 8 for
        /// channel 9.
        /// </summary>
        private int channelFlags;
        string responseString = "";

        /// <summary>
        /// Gets or sets the number of channels.
        /// </summary>
        /// <value>
        /// The number of channels.
        /// </value>
        public int ChannelCount
        {
            get;
            // SetSensors stores 9 here for any mask (see the trace there), so this is the number
            // of channel slots checked, not the number of sensors created; GetNumberOfChannels
            // counts sensors instead.
            set;
        }

        /// <summary>
        /// Gets the current connection state.
        /// </summary>
        /// <value>
        /// The current connection state.
        /// </value>
        public ConnectionState CurrentConnectionState
        {
            get;
            // Only the constructor assigns this, setting Idle; no other member of this class
            // changes it.
            private set;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="MultimeterDevice"/> class.
        /// </summary>
        ~MultimeterDevice()
        {
            // Finalizers run on the finalizer thread at a time the runtime chooses, and an
            // exception escaping one ends the process, so anything ShutdownDevice throws is
            // swallowed here.
            try
            {
                ShutdownDevice();
            }
            catch { }
        }

        /// <summary>
        /// Shutdowns the device.
        /// </summary>
        public void ShutdownDevice()
        {
            Log?.Info("MultimeterDevice destructor");
            
            if (serialPort == null)
            {
                Log?.Info($"Serialport is null");
            }
            
            Log?.Info($"Port {serialPort?.PortName} is open? {serialPort?.IsOpen}, Handshake is {serialPort?.Handshake.ToString()}");
            
            // Handshake is set to None before the port is closed. When serialPort is null the
            // null-conditional comparison reads null != None, which is true, so this branch is
            // entered and the inner null check is what skips the assignment.
            if (serialPort?.Handshake != Handshake.None)
            {
                Log?.Info($"Set Handshake to {Handshake.None.ToString()}");
                if (serialPort != null)
                {
                    serialPort.Handshake = Handshake.None;
                }
            }

            // Close only runs on an open port; a port that is already closed goes straight to
            // Dispose.
            if (serialPort != null && serialPort.IsOpen)
            {
                Log?.Info($"Closing port {serialPort?.PortName}");
                serialPort?.Close();
            }
            
            Log?.Info($"Port {serialPort?.PortName} is open? {serialPort?.IsOpen}, Handshake is {serialPort?.Handshake.ToString()}");

            // Dispose and then clear the field, so the handle is released once and later calls see
            // null.
            serialPort?.Dispose();
            serialPort = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MultimeterDevice" /> class.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="deviceInfo">The device information.</param>
        /// <param name="_channelFlags">The channel flags.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <param name="_updateDelegate"></param>
        internal MultimeterDevice(SerialPort port, DeviceInfo deviceInfo, int _channelFlags, string deviceName, UpdateDeviceSensor _updateDelegate)
        {
            // The port is stored but not opened here. ConnectionPort reads serialPort.PortName
            // below, so a null port fails construction.
            BriteZaDeviceInfo = deviceInfo;
            IsActive = true;
            commandReader = new CommandReader();
            commandBuilder = new Driver.CommandBuilder();
            deviceUtils = new DeviceUtils();
            UpdateDeviceSensorDelegate = _updateDelegate;

            serialPort = port;
            ConnectionPort = serialPort.PortName;
            Name = deviceName + " BriteZa";

            BriteZaType britezaType;
            // Hyphens can't appear in an enum member name, so a name such as "X-2" is tried as
            // "X_2". On failure Enum.TryParse leaves the enum's default value in britezaType, and
            // that value is still assigned on the next line, so Name becomes the default's text
            // until the second attempt below succeeds.
            var success = Enum.TryParse(deviceName.Replace('-', '_'), out britezaType);
            // The BritezaDeviceType setter also rewrites Name, replacing the " BriteZa" name set
            // above. The serial number is appended to that new name below.
            BritezaDeviceType = britezaType;
            BriteZaType britezaType2;
            // Second attempt for names containing '/', which enum members can't hold either: "A/B"
            // is tried as "A__B". The setter reverses both mappings, replacing "__" with "/"
            // before "_" with "-", so "A__B" yields Name "A/B", while a member such as "A_B" reads
            // back as "A-B".
            if (!success && Enum.TryParse(deviceName.Replace("/", "__"), out britezaType2))
            {
                BritezaDeviceType = britezaType2;
            }

            // The serial is appended only when it is a real value; null, empty and "0" leave Name
            // as the device type text. PadLeft widens to six characters, so "1234" becomes
            // "001234" and "1234567" stays as it is.
            if (deviceInfo.SerialNo != null && deviceInfo.SerialNo != "0" && deviceInfo.SerialNo != "")
            {
                Name = string.Format("{0} {1}", Name, deviceInfo.SerialNo.PadLeft(6, '0')); // Add serial number of host
            }
            // SerialNumber is set even when the name got no serial: both "0" and "" become
            // "000000". UpdateDeviceSensorDelegate receives this padded form.
            SerialNumber = deviceInfo.SerialNo.ToString().PadLeft(6, '0');

            // Placeholder list; SetSensors on the next line replaces it, and its capacity of 7 is
            // only a hint, since up to nine sensors can be created.
            Sensors = new List<MultimeterSensor>(7);
            SetSensors(_channelFlags);

            DeviceType = DeviceType.BriteZa;

            // Set state to idle
            CurrentConnectionState = ConnectionState.Idle;
        }

        /// <summary>
        /// Gets or sets the briteza device information.
        /// </summary>
        /// <value>
        /// The briteza device info.
        /// </value>
        public DeviceInfo BriteZaDeviceInfo { get; set; }

        /// <summary>
        /// Gets or sets the display channel number.
        /// </summary>
        /// <value>
        /// The display channel number.
        /// </value>
        public string DisplayChannelNumber
        {
            get { return displayChannelNumber; }
            set { displayChannelNumber = value; }
        }

        //Function for setting sensors on briteza from eeprom
        private void SetSensors(int _channelflags)
        {
            // Builds a new list with one placeholder sensor per set bit among the low nine:
            // channels 1 to 4 with unit NA, 5 as phase angle, 6 as temperature, 7 as pressure in
            // MBar, and 8 and 9 as O2 on analog input. For example, _channelflags 97 (binary
            // 1100001) gives sensors on channels 1, 6 and 7; bits above the ninth are ignored.
            channelFlags = _channelflags;

            try
            {
                List<MultimeterSensor> _newSensors = new List<MultimeterSensor>(7);
                Log.Info($"ChannelFlags: {_channelflags}");

                // Only the loop count comes from this binary text. Convert.ToString(x, 2) is never
                // empty (0 gives "0" and a negative value gives 32 digits), so the loop body runs
                // at least once.
                string flags = Convert.ToString(channelFlags, 2);
                int countchannel = 1;
                // Within the first pass each block raises countchannel into the next block's
                // condition, so all nine checks run in that one pass and countchannel ends at 10;
                // later passes match no block. ChannelCount is therefore 9 for any mask, and
                // sensors are added in channel order.
                for (int i = flags.Length - 1; i >= 0; i--)
                {
                    //resolves bit shifting for high flags function to check on status (if its 1 or 0)
                    if (countchannel == 1)
                    {
                        if ((channelFlags & 0x01) == 1)
                        {
                            MultimeterSensor channelsensor = new MultimeterSensor(countchannel, 0); //create placeholder sensor
                            channelsensor.Unit = SensorUnit.NA;
                            _newSensors.Add(channelsensor); // save sensor to the list
                        }
                        countchannel++;
                    }
                    if (countchannel == 2)
                    {
                        if ((channelFlags & 0x02) == 2)
                        {
                            MultimeterSensor channelsensor = new MultimeterSensor(countchannel, 0); //create placeholder sensor
                            channelsensor.Unit = SensorUnit.NA;
                            _newSensors.Add(channelsensor); // save sensor to the list
                        }
                        countchannel++;
                    }
                    if (countchannel == 3)
                    {
                        if ((channelFlags & 0x04) == 4)
                        {
                            MultimeterSensor channelsensor = new MultimeterSensor(countchannel, 0); //create placeholder sensor
                            channelsensor.Unit = SensorUnit.NA;
                            _newSensors.Add(channelsensor); // save sensor to the list
                        }
                        countchannel++;
                    }
                    if (countchannel == 4)
                    {
                        if ((channelFlags & 0x08) == 8)
                        {
                            MultimeterSensor channelsensor = new MultimeterSensor(countchannel, 0); //create placeholder sensor
                            channelsensor.Unit = SensorUnit.NA;
                            _newSensors.Add(channelsensor); // save sensor to the list
                        }
                        countchannel++;
                    }
                    if (countchannel == 5)
                    {
                        // Channel 5 starts with phase angle as both Unit and RawUnit;
                        // UpdateSensorSpecific later changes Unit to mgl when it reads the
                        // channel's settings.
                        if ((channelFlags & 0x10) == 16)
                        {
                            MultimeterSensor channelsensor = new MultimeterSensor(countchannel, 0); //create placeholder sensor
                            channelsensor.Type = SensorType.PhaseAngle;
                            channelsensor.Unit = SensorUnit.d_phi;
                            channelsensor.RawUnit = SensorUnit.d_phi;
                            _newSensors.Add(channelsensor); // save sensor to the list
                        }
                        countchannel++;
                    }
                    if (countchannel == 6)
                    {
                        if ((channelFlags & 0x20) == 32)
                        {
                            MultimeterSensor channelsensor = new MultimeterSensor(countchannel, 0); //create placeholder sensor
                            channelsensor.Type = SensorType.Temperature;
                            channelsensor.Unit = SensorUnit.Temperature;
                            _newSensors.Add(channelsensor); // save sensor to the list
                        }
                        countchannel++;
                    }
                    if (countchannel == 7)
                    {
                        if ((channelFlags & 0x40) == 64)
                        {
                            MultimeterSensor channelsensor = new MultimeterSensor(countchannel, 0); //create placeholder sensor
                            channelsensor.Type = SensorType.Pressure;
                            channelsensor.Unit = SensorUnit.MBar;
                            _newSensors.Add(channelsensor); // save sensor to the list
                        }
                        countchannel++;
                    }
                    if (countchannel == 8)
                    {
                        if ((channelFlags & 0x80) == 128)
                        {
                            // Channels 8 and 9 get commonSensorType analogin from the start, which
                            // makes UpdateSensorSpecific keep their type and name while they
                            // report inactive.
                            MultimeterSensor channelsensor = new MultimeterSensor(countchannel, 0);
                            channelsensor.Type = SensorType.O2;
                            channelsensor.Unit = SensorUnit.NA;
                            channelsensor.commonSensorType = BriteZaCommonSettingSensorType.analogin;
                            _newSensors.Add(channelsensor); // save sensor to the list
                        }
                        countchannel++;
                    }
                    if (countchannel == 9)
                    {
                        if ((channelFlags & 0x100) == 256)
                        {
                            MultimeterSensor channelsensor = new MultimeterSensor(countchannel, 0);
                            channelsensor.Type = SensorType.O2;
                            channelsensor.Unit = SensorUnit.NA;
                            channelsensor.commonSensorType = BriteZaCommonSettingSensorType.analogin;
                            _newSensors.Add(channelsensor); // save sensor to the list
                        }
                        countchannel++;
                    }
                }
                ChannelCount = countchannel - 1; //because countchannel always increases when done, you subtract 1 
                // Assigning through the Sensors setter copies the elements into a new list, so
                // _newSensors and _sensors are separate lists.
                Sensors = _newSensors;
                Log.Info($"Sensors found: {Sensors.Count()}");
            }
            catch (Exception e)
            {
                // When an exception occurs the previous sensor list and ChannelCount stay as they
                // were; the error is only logged.
                Log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Updates the channels.
        /// </summary>
        public void UpdateChannels()
        {
            
        }

        /// <summary>
        /// Data stream timer handler
        /// </summary>
        private void DataStreamTimerElapsed(Object sender, ElapsedEventArgs e)
        {
            try
            {
                // The flag is read under stateMonitor, but the lock is released before DoMeasure,
                // so the measurement runs outside it. A null Sensors also ends the tick here.
                lock (stateMonitor)
                {
                    if (!_isStreamingStarted || Sensors == null) // If the stream has been stopped, get out fast
                        return;
                }
                // System.Timers.Timer raises Elapsed on a thread-pool thread at each interval even
                // while an earlier tick is still inside DoMeasure, so two ticks can run at once;
                // only _monitor keeps their commands apart, one command at a time.
                this.DoMeasure();
                getActiveChannels();
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Queues a channel whose sensor settings are to be read again from the device
        /// during the next measurement cycle.
        /// </summary>
        /// <param name="serialNumber">BriteZa serial number, it is not sensor serial number!</param>
        /// <param name="device">The device model.</param>
        /// <param name="channel">Channel number on the BriteZa where the sensor is installed</param>
        public void UpdateSensorHandler(string serialNumber, string device, int channel)
        {
            // This is an event handler for updating sensor settings (everything but serial no.) if settings in eeprom has changed
            lock (channelsToUpdate)
            {
                // Duplicates are dropped: three requests for channel 2 before the next tick queue
                // it once, so the channel is read once.
                if (!channelsToUpdate.Contains(channel))
                {
                    channelsToUpdate.Add(channel);
                }
                Log.Debug($"Request to update sensor settings of channel {channel}");
            }
        }

        /// <summary>
        /// Updates the sensor from eeprom and 
        /// raises event UpdateDeviceSensorDelegate to making sure they are updated
        /// </summary>
        private void UpdateSensorSpecific()
        {
            // Runs on the timer thread right after GetData, so each sensor's IsActive below
            // reflects the package just read. The queue lock is held for the whole loop, including
            // every serial round trip, and an active channel from 1 to 4 costs eight or nine
            // commands, each of which may wait up to the reply timeout.
            lock (channelsToUpdate)
            {
                try
                {
                    foreach (int ch in channelsToUpdate)
                    {
                        ISensor _sensor = null;
                        // The queued number is matched against ChannelNumber, not list position.
                        // When no sensor matches, _sensor stays null, the IsActive access below
                        // throws, the catch logs it, and the finally clears the whole queue, so
                        // channels after it are not handled this round.
                        if (Sensors.Any(s => s.ChannelNumber == ch))
                        {
                            _sensor = Sensors.First(s => s.ChannelNumber == ch);
                        }

                        // Inactive channel: nothing is read from the device; only its identity is
                        // reset and listeners are told. Analog-in channels keep their type and
                        // name, every other channel becomes SensorType.None with a name built from
                        // that type.
                        if (!((MultimeterSensor)_sensor).IsActive)
                        {
                            if (((MultimeterSensor)_sensor).commonSensorType.ToString().ToLower() != "analogin")
                            {
                                ((MultimeterSensor)_sensor).Type = SensorType.None;
                                ((MultimeterSensor)_sensor).Name = "Sensor " + ((MultimeterSensor)_sensor).Number + " - " + EnumHelper<SensorType>.GetEnumDescription(((MultimeterSensor)_sensor).Type.ToString());
                            }
                            // The callback passed to the constructor gets this device's padded
                            // SerialNumber and the channel, and it is called on the timer thread
                            // while the queue lock is held.
                            UpdateDeviceSensorDelegate?.Invoke(SerialNumber, ch);

                            // A chlorophyll sensor that goes inactive takes its Stox child with
                            // it: the child is marked inactive, removed by assigning a new list
                            // through the Sensors setter, and listeners are notified with the
                            // child's channel number.
                            if (((MultimeterSensor)_sensor).DeviceBriteZaSensorType == BriteZaSensorType.CHLOROPHYLL
                                && Sensors.Any(s => ((MultimeterSensor)s).StoxParentChannel == ((MultimeterSensor)_sensor).ChannelNumber))
                            {
                                var stoxSensor = Sensors.First(s => ((MultimeterSensor)s).StoxParentChannel == ((MultimeterSensor)_sensor).ChannelNumber);
                                ((MultimeterSensor)stoxSensor).IsActive = false;
                                var _sensList = Sensors.ToList();
                                _sensList.Remove(stoxSensor);
                                Sensors = _sensList;

                                UpdateDeviceSensorDelegate?.Invoke(SerialNumber, stoxSensor.ChannelNumber);
                            }
                            continue;
                        }

                        // Settings reply; index 1 of each array holds the type code. A null reply
                        // makes the property access in the try below throw, that catch logs it,
                        // and the checks after it fall back to not_present and UNKNOWN_SENSOR.
                        var settingsResult = (SettingsPackage)GetIPackage(serialPort, typeof(SettingsPackage), commandBuilder.GetSettingsCommand(ch));
                        try
                        {
                            if (settingsResult.getcommonsettings.Length > 1 &&
                                settingsResult.getchanneltype.Length > 1)
                            {
                                Log.Info("Found channel type for ch#: " + settingsResult.getcommonsettings[0] +
                                         ", type: " + (BriteZaCommonSettingSensorType)settingsResult.getcommonsettings[1] +
                                         " + " + (BriteZaChannelType)settingsResult.getchanneltype[1]);
                            }
                            else
                            {
                                Log.Info("Could not determine channel and sensor type. Didn't receive valid SettingsPackage");
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Error("ERROR INIT: ex: " + e.ToString());
                        }

                        // Fallbacks for a missing or short settings reply. Both values are written
                        // to the sensor only after the per-channel branch below.
                        var commonSensorType = BriteZaCommonSettingSensorType.not_present;
                        var briteZaSensorType = BriteZaSensorType.UNKNOWN_SENSOR;

                        if (settingsResult != null && settingsResult.getcommonsettings != null && settingsResult.getchanneltype != null)
                        {
                            if (settingsResult.getcommonsettings.Length > 1)
                            {
                                commonSensorType = (BriteZaCommonSettingSensorType)settingsResult.getcommonsettings[1];
                            }

                            if (settingsResult.getchanneltype.Length > 1)
                            {
                                briteZaSensorType = (BriteZaSensorType)settingsResult.getchanneltype[1];
                            }
                        }

                        // get analog out calibration values
                        var analogOutCalibratedResult = GetIPackage(serialPort, typeof(AnalogOutCalibratedPackage),
                            commandBuilder.GetAnalogOutCalibratedCommand(_sensor.ChannelNumber));
                        // Analog-out calibration and modes are read for every active channel
                        // before the per-channel branch. In the calibration reply, index 1 is the
                        // calibrated flag (any non-zero value counts as true and also turns
                        // AnalogOut on), index 2 is the offset and index 3 the slope. AnalogOut is
                        // only ever set to true here, never cleared, and the modes are applied
                        // only when the calibration reply arrived, with just the value 1 counting
                        // as true.
                        var analogOutModesResult = GetIPackage(serialPort, typeof(GetAnalogOutModesPackage),
                            commandBuilder.GetAnalogOutModesCommand(_sensor.ChannelNumber));
                        if (analogOutCalibratedResult != null)
                        {
                            ((MultimeterSensor)_sensor).AnalogOutCalibrated
                                = (int)((AnalogOutCalibratedPackage)analogOutCalibratedResult).analogoutcal[1] == 0 ? false : true;
                            if (((MultimeterSensor)_sensor).AnalogOutCalibrated)
                            {
                                ((MultimeterSensor)_sensor).AnalogOut = true;
                            }
                            ((MultimeterSensor)_sensor).AnalogOutOffset
                                = ((AnalogOutCalibratedPackage)analogOutCalibratedResult).analogoutcal[2];
                            ((MultimeterSensor)_sensor).AnalogOutSlope
                                = ((AnalogOutCalibratedPackage)analogOutCalibratedResult).analogoutcal[3];
                            if (analogOutModesResult != null)
                            {
                                ((MultimeterSensor)_sensor).AnalogOutPressureCal
                                    = (int)((GetAnalogOutModesPackage)analogOutModesResult).analogout_usePcal[1] == 1 ? true : false;
                                ((MultimeterSensor)_sensor).AnalogOutTemperatureCal
                                    = (int)((GetAnalogOutModesPackage)analogOutModesResult).analogout_useTcal[1] == 1 ? true : false;
                            }
                        }

                        // Channels 1 to 4 read sensor type, channel type, Stox settings for
                        // chlorophyll sensors, polarisation, preamp and EEPROM, in that order. The
                        // name is built after SetSensorType so that it reflects the new Type.
                        if (ch >= 1 && ch <= 4)
                        {
                            var result1 = (SensorSerialPackage)GetIPackage(serialPort, typeof(SensorSerialPackage), commandBuilder.GetSensorSerialCommand(ch));
                            var result2 = (SensorTypePackage)GetIPackage(serialPort, typeof(SensorTypePackage), commandBuilder.GetSensorTypeCommand(ch));

                            ((MultimeterSensor)_sensor).SetSensorType(result2);

                            if (settingsResult?.getchanneltype?.Length > 1) //[0] is channel number, [1] is channel type
                            {
                                ((MultimeterSensor)_sensor).SetChannelType(settingsResult.getchanneltype[1]);
                            }

                            _sensor.Name = "Sensor " + _sensor.Number + " - " + EnumHelper<SensorType>.GetEnumDescription(_sensor.Type.ToString());

                            // Stox
                            if (((MultimeterSensor)_sensor).DeviceBriteZaSensorType == BriteZaSensorType.CHLOROPHYLL)
                            {
                                // In the Stox reply index 1 is the on-time, index 2 the off-time
                                // and index 3 the active flag, where only 1 counts as active. When
                                // the reply is missing, default StoxSettings are stored, the same
                                // as for a sensor that is not chlorophyll.
                                var stoxPackageResult = (StoxPackage)GetIPackage(serialPort, typeof(StoxPackage), commandBuilder.GetStoxCommand(ch));

                                Helpers.Stox.StoxSettings _stoxSettings = new Helpers.Stox.StoxSettings();
                                if (stoxPackageResult?.stox != null)
                                {
                                    _stoxSettings.OnTimeSeconds = stoxPackageResult.stox[1];
                                    _stoxSettings.OffTimeSeconds = stoxPackageResult.stox[2];
                                    _stoxSettings.IsActive = stoxPackageResult.stox[3] == 1 ? true : false;
                                }
                                ((MultimeterSensor)_sensor).Stox = _stoxSettings;
                            }
                            else
                            {
                                ((MultimeterSensor)_sensor).Stox = new Helpers.Stox.StoxSettings();
                            }

                            // Polarisation
                            var polarisationResult = (GetPolarisationPackage)GetIPackage(serialPort, typeof(GetPolarisationPackage), commandBuilder.GetReadPolarisationCommand(ch));
                            ((MultimeterSensor)_sensor).Polarisation = (decimal)polarisationResult.setpolarisation[1];

                            // Preamp
                            var preampResult = (GetPreAmpPackage)GetIPackage(serialPort, typeof(GetPreAmpPackage), commandBuilder.GetReadPreAmpCommand(ch));
                            ((MultimeterSensor)_sensor).PreAmp = (decimal)preampResult.setpreamprange[1];

                            // EEPROM
                            var eepromResult = GetIPackage(serialPort, typeof(EepromPackage), commandBuilder.GetEepromCommand(ch));
                            ((MultimeterSensor)_sensor).SetEeprom((EepromPackage)eepromResult);
                            // The serial number comes from the EEPROM stored on the previous line;
                            // a missing field gives "-1" rather than null, so SerialNumber stays a
                            // non-null string.
                            var serialNo = ((MultimeterSensor)_sensor).Eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_serial_no);
                            if (serialNo != null)
                            {
                                ((MultimeterSensor)_sensor).SerialNumber = serialNo.ToString();
                            }
                            else
                            {
                                ((MultimeterSensor)_sensor).SerialNumber = "-1";
                            }
                        }
                        else if (ch == 5) //optode config has more fields
                        {
                            // Channel 5 uses the optical EEPROM layout, and its serial number
                            // passes through ConvertOptodeSerial. Unit becomes mgl while RawUnit
                            // stays phase angle, and the name comes from the description of the
                            // sensor's OptodeType.
                            var eepromResult = GetIPackage(serialPort, typeof(EepromPackage), commandBuilder.GetEepromCommand(ch));
                            ((MultimeterSensor)_sensor).SetEepromOptical((EepromPackage)eepromResult);
                            var serialNo = ((MultimeterSensor)_sensor).EepromOptical.ReadEepromFieldOptical(SensorOpticalEeprom.reg5_serial_no);
                            if (serialNo != null)
                            {
                                ((MultimeterSensor)_sensor).SerialNumber = ((MultimeterSensor)_sensor).ConvertOptodeSerial(serialNo.ToString());
                            }
                            else
                            {
                                ((MultimeterSensor)_sensor).SerialNumber = "-1";
                            }

                            ((MultimeterSensor)_sensor).Type = SensorType.PhaseAngle;
                            ((MultimeterSensor)_sensor).Unit = SensorUnit.mgl;
                            ((MultimeterSensor)_sensor).RawUnit = SensorUnit.d_phi;
                            _sensor.Name = "Sensor " + _sensor.Number + " - " + EnumHelper<BriteZaOptodeSensorTypes>.GetEnumDescription(((MultimeterSensor)_sensor).OptodeType.ToString());
                        }
                        else if (ch == 6)
                        {
                            // Channel 6 asks for the channels package and reads the temperature
                            // type from it. gettemptype must be an integer string, because
                            // Int32.Parse throws otherwise and the outer catch ends the round.
                            // TP_Sensor selects Temperature calibration and any other type Linear;
                            // a null package leaves the sensor unchanged.
                            var temp_res = GetChannelsPackage(serialPort);
                            if (temp_res != null)
                            {
                                ((MultimeterSensor)_sensor).TemperatureType = (BriteZaTemperatureSensorTypes)Int32.Parse(temp_res.gettemptype);
                                _sensor.Name = "Sensor " + _sensor.Number + " - " + EnumHelper<BriteZaTemperatureSensorTypes>.GetEnumDescription(((MultimeterSensor)_sensor).TemperatureType.ToString());
                                ((MultimeterSensor)_sensor).CalibrationType = ((MultimeterSensor)_sensor).TemperatureType == BriteZaTemperatureSensorTypes.TP_Sensor
                                    ? Foundation.CalibrationType.Temperature : Foundation.CalibrationType.Linear;

                                ((MultimeterSensor)_sensor).Type = SensorType.Temperature;
                            }
                        }
                        else if (ch == 8 || ch == 9)
                        {
                            ((MultimeterSensor)_sensor).SetChannelType(128); // AnalogIn in UC
                            ((MultimeterSensor)_sensor).RawUnit = SensorUnit.NA;
                            ((MultimeterSensor)_sensor).Unit = SensorUnit.NA;
                            ((MultimeterSensor)_sensor).Type = SensorType.O2;
                            ((MultimeterSensor)_sensor).Name = "Sensor " + _sensor.Number + " - " + EnumHelper<SensorType>.GetEnumDescription(_sensor.Type.ToString());
                        }

                        ((MultimeterSensor)_sensor).commonSensorType = commonSensorType;
                        ((MultimeterSensor)_sensor).BriteZaSensorType = briteZaSensorType;

                        // Listeners are notified once per processed channel, after all of the
                        // properties above have been set.
                        UpdateDeviceSensorDelegate?.Invoke(SerialNumber, ch);

                        // A chlorophyll sensor without a Stox child gets one. The child's channel
                        // is 10 plus the number of existing Stox sensors, so the first one is 10
                        // and a second chlorophyll channel's child is 11. The parent's channel
                        // number goes in as the third constructor argument, and this presence
                        // check finds children through StoxParentChannel.
                        if (((MultimeterSensor)_sensor).DeviceBriteZaSensorType == BriteZaSensorType.CHLOROPHYLL
                            && !Sensors.Any(s => ((MultimeterSensor)s).StoxParentChannel == ((MultimeterSensor)_sensor).ChannelNumber))
                        {
                            int stoxCountAll = Sensors.Count();
                            int stoxCount = Sensors.Count(s => ((MultimeterSensor)s).StoxParentChannel != 0);
                            ISensor stox = new MultimeterSensor(10 + stoxCount, 0, ((MultimeterSensor)_sensor).ChannelNumber);
                            var _sensList = Sensors.ToList();
                            _sensList.Add(stox);
                            Sensors = _sensList;
                            UpdateDeviceSensorDelegate?.Invoke(SerialNumber, stox.ChannelNumber);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.ToString());
                }
                finally
                {
                    // The queue is cleared in finally, so a failure on one channel also drops the
                    // channels after it; those must be queued again through UpdateSensorHandler.
                    channelsToUpdate.Clear();
                }
            }

        }

        /// <summary>
        /// Gets or sets the type of the briteza device.
        /// </summary>
        /// <value>
        /// The type of the briteza device.
        /// </value>
        public BriteZaType BritezaDeviceType
        {
            get { return britezaDeviceType; }
            set
            {
                britezaDeviceType = value;
                // Setting the type rewrites Name from the enum text, changing "__" to "/" before
                // changing "_" to "-". The order matters: the other way round would turn "__" into
                // "--".
                Name = britezaDeviceType.ToString().Replace("__", "/").Replace('_', '-');
            }
        }

        /// <summary>
        /// Public backing field; assigning it directly changes the type without updating Name,
        /// unlike the property.
        /// </summary>
        public BriteZaType britezaDeviceType;

        /// <summary>
        /// Sets the stox.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="sensorSerial">The sensor serial.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        public void SetStox(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            // Switches Stox on or off for one channel. The outcome is only logged; no value
            // reaches the caller, and exceptions from ExecuteCommand or the reader are not caught
            // here.
            string command = commandBuilder.GetStoxOnCommand(channel, active);
            string result = ExecuteCommand(serialPort, timeout, command);

            // A null or empty reply skips both log lines, so a missing reply leaves no trace here;
            // only a reply that doesn't parse is logged as FAILED.
            if (result != null && result.Length > 0)
            {
                var retObject = (StoxOnPackage)commandReader.Reader(typeof(StoxOnPackage), result);
                if (retObject != null)
                {
                    Log.Info($"Set STOX to {active}, on channel {channel}");
                }
                else
                {
                    Log.Info($"FAILED to set STOX to {active}, on channel {channel}");
                }
            }
        }

        /// <summary>
        /// Sets the stox.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="sensorSerial">The sensor serial.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="stoxon">The stoxon.</param>
        /// <param name="stoxoff">The stoxoff.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        public void SetStox(string deviceSerial, string sensorSerial, int channel, int stoxon, int stoxoff, bool active)
        {
            string command = commandBuilder.GetSetStoxCommand(channel, stoxon, stoxoff, active);
            if (active == false)
            {
                // When switching off, the timing command built above is discarded and the plain
                // on/off command is sent instead; stoxon and stoxoff then appear only in the
                // failure log text.
                command = commandBuilder.GetStoxOnCommand(channel, active);
            }
            string result = ExecuteCommand(serialPort, timeout, command);

            if (result != null && result.Length > 0)
            {
                // The expected reply type follows the command that was sent: SetStoxPackage after
                // the timing command, StoxOnPackage after the on/off command.
                IPackage retObject;
                //sending instruction to turn stox on will result in other return pacakge than turning off
                if (active)
                    retObject = (SetStoxPackage)commandReader.Reader(typeof(SetStoxPackage), result);
                else
                    retObject = (StoxOnPackage)commandReader.Reader(typeof(StoxOnPackage), result);

                if (active)
                {
                    if (retObject != null)
                    {
                        Log.Info($"Set STOX to on:{stoxon}, off:{stoxoff} on device {deviceSerial}, channel {channel}");
                    }
                    else
                    {
                        Log.Info($"FAILED to set STOX to on:{stoxon}, off:{stoxoff} on device {deviceSerial}, channel {channel}");
                    }
                }
                else
                {
                    if (retObject != null)
                    {
                        Log.Info($"Set STOX to OFF on channel {channel} (device: {deviceSerial})");
                    }
                    else
                    {
                        Log.Info($"FAILED to set STOX to off:{stoxon}, off:{stoxoff} on device {deviceSerial}, channel {channel}");
                    }
                }
            }
        }

        /// <summary>
        /// Sets the analog out.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="sensorSerial">The sensor serial.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        public void SetAnalogOut(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            // Same pattern as SetStox: build, send with the default timeout, parse, and log the
            // outcome.
            string command = commandBuilder.GetAnalogOutCommand(channel, active);
            string result = ExecuteCommand(serialPort, timeout, command);

            if (result != null && result.Length > 0)
            {
                var retObject = (AnalogOutPackage)commandReader.Reader(typeof(AnalogOutPackage), result);
                if (retObject != null)
                {
                    Log.Info($"Set analog out to {active} on device {deviceSerial}, channel {channel}");
                }
                else
                {
                    Log.Info($"FAILED to set analog out to {active} on device {deviceSerial}, channel {channel}");
                }
            }
        }

        /// <summary>
        /// Sends the reset ping.
        /// </summary>
        public void SendResetPing()
        {
            // Goes through ExecuteResetCommand, so the reset waits for any command that currently
            // holds _monitor.
            ExecuteResetCommand(serialPort);
        }

        /// <summary>
        /// Sets the analog in.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="sensorSerial">The sensor serial.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="active">if set to <c>true</c> [active].</param>
        public void SetAnalogIn(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            // Both analog inputs, AnalogIn1 and AnalogIn2, are switched with two separate commands
            // whatever channel is passed; channel only appears in the log text. The second command
            // is sent even when the first reply was empty or didn't parse.
            string command = commandBuilder.GetSetAnalogInCommand(AnalogChannelsPackage.AnalogChannel.AnalogIn1, active);
            string result = ExecuteCommand(serialPort, timeout, command);

            if (result != null && result.Length > 0)
            {
                var retObject = (SetCommonSettingsPackage)commandReader.Reader(typeof(SetCommonSettingsPackage), result);
                if (retObject != null)
                {
                    Log.Info($"Set analog in to {active} on device {deviceSerial}, channel {channel}");
                }
                else
                {
                    Log.Info($"FAILED to set analog in to {active} on device {deviceSerial}, channel {channel}");
                }
            }

            command = commandBuilder.GetSetAnalogInCommand(AnalogChannelsPackage.AnalogChannel.AnalogIn2, active);
            result = ExecuteCommand(serialPort, timeout, command);

            if (result != null && result.Length > 0)
            {
                var retObject = (SetCommonSettingsPackage)commandReader.Reader(typeof(SetCommonSettingsPackage), result);
                if (retObject != null)
                {
                    Log.Info($"Set analog in to {active} on device {deviceSerial}, channel {channel}");
                }
                else
                {
                    Log.Info($"FAILED to set analog in to {active} on device {deviceSerial}, channel {channel}");
                }
            }
        }

        /// <summary>
        /// Sets the analog in. This function should be called once with the new
        /// "activateanalogin" command. Right now the Multimeter firmware will automatically turn on the Analog-in channels
        /// if there is an analog-in sensor connected. However, it is soon to be vanishing.
        /// </summary>
        /// <param name="setactive">if set to <c>true</c> [active].</param>
        public void SetAnalogIn(bool setactive)
        {
            // Device-wide switch for the analog inputs, sent with a reply timeout of 2000 instead
            // of the default.
            string command = commandBuilder.GetActivateAnalogChannelCommand(setactive);
            string result = ExecuteCommand(serialPort, 2000, command);

            if (result != null && result.Length > 0)
            {
                var retObject = (ActivateAnalogInPackage)commandReader.Reader(typeof(ActivateAnalogInPackage), result);
                if (retObject != null)
                {
                    Log.Info($"Set analog in activated to {setactive} ");
                }
                else
                {
                    Log.Info($"FAILED to set analog activated in to {setactive}  ");
                }
            }
        }

        /// <summary>
        /// Sends the same command as SetAnalogIn(bool) on the port the caller passes, and returns
        /// the parsed reply, or null when the reply is null or empty.
        /// </summary>
        private ActivateAnalogInPackage GetSetActivateAnalogInPackage(SerialPort port, bool activate)
        {
            ActivateAnalogInPackage retObject = null;
            string command = commandBuilder.GetActivateAnalogChannelCommand(activate);
            string result = ExecuteCommand(port, 2000, command);
            if (result != null && result.Length > 0)
            {
                retObject = (ActivateAnalogInPackage)commandReader.Reader(typeof(ActivateAnalogInPackage), result);
            }
            return retObject;
        }

        /// <summary>
        /// Sets the analog out calibrated.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="sensorSerial">The sensor serial.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="calibrated">if set to <c>true</c> [calibrated].</param>
        /// <param name="offset">The offset.</param>
        /// <param name="slope">The slope.</param>
        public void SetAnalogOutCalibrated(string deviceSerial, string sensorSerial, int channel, bool calibrated, double offset, double slope)
        {
            // Offset and slope are passed to the command builder as given; the reply is parsed and
            // logged like the other setters.
            string command = commandBuilder.GetSetAnalogOutCalibratedCommand(channel, calibrated, offset, slope);
            string result = ExecuteCommand(serialPort, timeout, command);

            if (result != null && result.Length > 0)
            {
                var retObject = (SetAnalogOutCalibratedPackage)commandReader.Reader(typeof(SetAnalogOutCalibratedPackage), result);
                if (retObject != null)
                {
                    Log.Info($"Set analog out (calibrated) to {calibrated} on device {deviceSerial}, channel {channel}, offset {offset}, slope {slope}");
                }
                else
                {
                    Log.Info($"FAILED to set analog out (calibrated) to {calibrated} on device {deviceSerial}, channel {channel}, offset {offset}, slope {slope}");
                }
            }
        }

        /// <summary>
        /// Sets the analog out temperature.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="sensorSerial">The sensor serial.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="analogOutTemperatureCal">if set to <c>true</c> [analog out temperature cal].</param>
        public void SetAnalogOutTemperature(string deviceSerial, string sensorSerial, int channel, bool analogOutTemperatureCal)
        {
            // Sets whether the channel's analog out uses temperature calibration; the outcome is
            // only logged.
            string command = commandBuilder.GetSetAnalogOutTemperatureCommand(channel, analogOutTemperatureCal);
            string result = ExecuteCommand(serialPort, timeout, command);

            if (result != null && result.Length > 0)
            {
                var retObject = (SetAnalogOutTemperaturePackage)commandReader.Reader(typeof(SetAnalogOutTemperaturePackage), result);
                if (retObject != null)
                {
                    Log.Info($"Set analog out temperature (cal) to {analogOutTemperatureCal} on device {deviceSerial}, channel {channel}");
                }
                else
                {
                    Log.Info($"FAILED to set analog out temperature(cal) to {analogOutTemperatureCal} on device {deviceSerial}, channel {channel}");
                }
            }
        }

        /// <summary>
        /// Sets the analog out pressure.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="sensorSerial">The sensor serial.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="analogOutPressureCal">if set to <c>true</c> [analog out pressure cal].</param>
        public void SetAnalogOutPressure(string deviceSerial, string sensorSerial, int channel, bool analogOutPressureCal)
        {
            // Sets whether the channel's analog out uses pressure calibration; the outcome is only
            // logged.
            string command = commandBuilder.GetSetAnalogOutPressureCommand(channel, analogOutPressureCal);
            string result = ExecuteCommand(serialPort, timeout, command);

            if (result != null && result.Length > 0)
            {
                var retObject = (SetAnalogOutPressurePackage)commandReader.Reader(typeof(SetAnalogOutPressurePackage), result);
                if (retObject != null)
                {
                    Log.Info($"Set analog out pressure (cal) to {analogOutPressureCal} on device {deviceSerial}, channel {channel}");
                }
                else
                {
                    Log.Info($"FAILED to set analog out pressure (cal) to {analogOutPressureCal} on device {deviceSerial}, channel {channel}");
                }
            }
        }

        /// <summary>
        /// Gets the channels package.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <returns>ChannelPackage</returns>
        private ChannelsPackage GetChannelsPackage(SerialPort port)
        {
            // Returns null for a null or empty reply; UpdateSensorSpecific checks for that null
            // before reading the temperature type from it.
            ChannelsPackage retObject = null;
            string command = commandBuilder.GetChannelsCommand();
            string result = ExecuteCommand(port, timeout, command);
            if (result != null && result.Length > 0)
            {
                retObject = (ChannelsPackage)commandReader.Reader(typeof(ChannelsPackage), result);
            }
            return retObject;
        }

        /// <summary>
        /// Sets the opto period.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="sensorSerial">The sensor serial.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="seconds">The seconds.</param>
        public void SetOptoPeriod(string deviceSerial, string sensorSerial, int channel, int seconds)
        {
            try
            {
                // Values below 1 are raised to 1, so 0 and -5 both send 1. The period command
                // takes no channel, so channel is used only in the log lines.
                if (seconds < 1)
                {
                    seconds = 1;
                }

                string command = commandBuilder.GetSetOptoPeriodCommand(seconds);
                string result = ExecuteCommand(serialPort, timeout, command);

                if (result != null && result.Length > 0)
                {
                    var retObject = (OptoPeriodPackage)commandReader.Reader(typeof(OptoPeriodPackage), result);
                    if (retObject != null)
                    {
                        Log.Info($"Set Opto Period to {seconds} on device {deviceSerial}, channel {channel}");
                    }
                    else
                    {
                        Log.Info($"FAILED to set Opto Period to {seconds} on device {deviceSerial}, channel {channel}");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("MultimeterDevice SetOptoPeriod ex: " + e.ToString());
            }
        }

        /// <summary>
        /// Sets the polarisation.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="sensorSerial">The sensor serial.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="polarisation">The polarisation.</param>
        public void SetPolarisation(string deviceSerial, string sensorSerial, int channel, int polarisation)
        {
            try
            {
                // Any exception, including one thrown by the reader, is logged here rather than
                // passed to the caller.
                string command = commandBuilder.GetPolarisationCommand(channel, polarisation);
                string result = ExecuteCommand(serialPort, timeout, command);

                if (result != null && result.Length > 0)
                {
                    var retObject = (PolarisationPackage)commandReader.Reader(typeof(PolarisationPackage), result);
                    if (retObject != null)
                    {
                        Log.Info($"Set Polarisation to {polarisation} on device {deviceSerial}, channel {channel}");
                    }
                    else
                    {
                        Log.Info($"FAILED to set Polarisation out to {polarisation} on device {deviceSerial}, channel {channel}");
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("MultimeterDevice SetPolarisation ex: " + e.ToString());
            }
        }

        /// <summary>
        /// Gets the polarisation.
        /// </summary>
        /// <param name="channel">The channel.</param>
        public void GetPolarisation(int channel)
        {
            string command = commandBuilder.GetReadPolarisationCommand(channel);
            string result = ExecuteCommand(serialPort, timeout, command);

            if (result != null && result.Length > 0)
            {
                var retObject = (GetPolarisationPackage)commandReader.Reader(typeof(GetPolarisationPackage), result);
            }
        }

        /// <summary>
        /// Preamps the specified device serial.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="sensorSerial">The sensor serial.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="preamp">The preamp.</param>
        public void PreAmp(string deviceSerial, string sensorSerial, int channel, int preamp)
        {
            // Unlike SetPolarisation, this method has no try, so exceptions reach the caller.
            string command = commandBuilder.GetPreAmpCommand(channel, preamp);
            string result = ExecuteCommand(serialPort, timeout, command);

            if (result != null && result.Length > 0)
            {
                var retObject = (PreAmpPackage)commandReader.Reader(typeof(PreAmpPackage), result);
                if (retObject != null)
                {
                    Log.Info($"Set PreAmpRange to {preamp} on device {deviceSerial}, channel {channel}");
                }
                else
                {
                    Log.Info($"FAILED to set PreAmpRange out to {preamp} on device {deviceSerial}, channel {channel}");
                }
            }
        }

        /// <summary>
        /// Gets the pre amp.
        /// </summary>
        /// <param name="channel">The channel.</param>
        public void GetPreAmp(int channel)
        {
            string command = commandBuilder.GetReadPreAmpCommand(channel);
            string result = ExecuteCommand(serialPort, timeout, command);

            if (result != null && result.Length > 0)
            {
                var retObject = (GetPreAmpPackage)commandReader.Reader(typeof(GetPreAmpPackage), result);
            }
        }


        /// <summary>
        /// Sets the eeprom.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="cal">The call.</param>
        /// <param name="channel">The channel.</param>
        public void SetEeprom(string deviceSerial, BriteZaCalibration cal, int channel)
        {
            try
            {
                // Writes the whole calibration in one command, then single fields 28, 29 and 30
                // with Interference_k_c, Interference_k_c2 and Interference_cbg, and finally field
                // 21 with 1. Each step runs whatever the previous reply was, so a partial failure
                // leaves some fields written, and only the logs show which.
                string command = commandBuilder.GetSetEepromCommand(channel, cal);
                string result = ExecuteCommand(serialPort, timeout, command);

                if (result != null && result.Length > 0)
                {
                    var retObject = (CalibrationPackage)commandReader.Reader(typeof(CalibrationPackage), result);
                    if (retObject != null)
                    {
                        Log.Info($"Set calibration/eeprom on device {deviceSerial}, channel {channel}");
                    }
                    else
                    {
                        Log.Info($"FAILED to set calibration/eeprom on device {deviceSerial}, channel {channel}");
                    }
                }
                command = commandBuilder.GetSetEepromCommandSingle(channel, 28, cal.Interference_k_c);
                result = ExecuteCommand(serialPort, timeout, command);

                // For a string, result.Any() is the same test as the Length > 0 used above.
                if (result != null && result.Any())
                {
                    var retObject = (SerialPackage)commandReader.Reader(typeof(SerialPackage), result);
                    if (retObject != null)
                    {
                        Log.Info($"Set single eeprom field on device {deviceSerial}, channel {channel}");
                    }
                    else
                    {
                        Log.Info($"FAILED to single eeprom field on device {deviceSerial}, channel {channel}");
                    }
                }
                command = commandBuilder.GetSetEepromCommandSingle(channel, 29, cal.Interference_k_c2);
                result = ExecuteCommand(serialPort, timeout, command);

                if (result != null && result.Any())
                {
                    var retObject = (SerialPackage)commandReader.Reader(typeof(SerialPackage), result);
                    if (retObject != null)
                    {
                        Log.Info($"Set single eeprom field on device {deviceSerial}, channel {channel}");
                    }
                    else
                    {
                        Log.Info($"FAILED to single eeprom field on device {deviceSerial}, channel {channel}");
                    }
                }
                command = commandBuilder.GetSetEepromCommandSingle(channel, 30, cal.Interference_cbg);
                result = ExecuteCommand(serialPort, timeout, command);

                if (result != null && result.Any())
                {
                    var retObject = (SerialPackage)commandReader.Reader(typeof(SerialPackage), result);
                    if (retObject != null)
                    {
                        Log.Info($"Set single eeprom field (Cbg) on device {deviceSerial}, channel {channel}");
                    }
                    else
                    {
                        Log.Info($"FAILED to single eeprom field (Cbg) on device {deviceSerial}, channel {channel}");
                    }
                }
                command = commandBuilder.GetSetEepromCommandSingle(channel, 21, 1);
                result = ExecuteCommand(serialPort, timeout, command);

                if (result != null && result.Any())
                {
                    var retObject = (SerialPackage)commandReader.Reader(typeof(SerialPackage), result);
                    if (retObject != null)
                    {
                        Log.Info($"Set single eeprom field on device {deviceSerial}, channel {channel}");
                    }
                    else
                    {
                        Log.Info($"FAILED to single eeprom field on device {deviceSerial}, channel {channel}");
                    }
                }
            }
            catch (Exception e)
            {
                // The exception object itself is passed to log4net as the message.
                Log.Error(e);
            }
        }

        /// <summary>
        /// Sets the eeprom optode.
        /// </summary>
        /// <param name="deviceSerial">The device serial.</param>
        /// <param name="_cal">The cal.</param>
        /// <param name="channel">The channel.</param>
        public void SetEepromOptode(string deviceSerial, ICalibration _cal, int channel)
        {
            // Declared outside the try so the catch can log the last command that was built.
            string command = "";
            // For any other calibration type, as gives null; the first property access then
            // throws, and the catch logs it with an empty command, so nothing is written.
            TwoPointCalibration cal = _cal as TwoPointCalibration;
            
            try
            {
                // Registers 17 to 24 are written in sequence through the optode write command, and
                // the replies are ignored. Phase values are multiplied by 1000, so a Dphi0 of 52.5
                // is sent as 52500.
                command = commandBuilder.GetOptoWriteCommand(17, cal.Dphi0 * 1000);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetOptoWriteCommand(18, cal.Dphi100 * 1000);
                ExecuteCommand(serialPort, timeout, command);

                // The (int) cast truncates toward zero: 21.8 is sent as 21 and -3.6 as -3.
                command = commandBuilder.GetOptoWriteCommand(19, (int)cal.TemperatureLow);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetOptoWriteCommand(20, (int)cal.TemperatureHigh);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetOptoWriteCommand(21, (int)cal.Pressure);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetOptoWriteCommand(22, (int)cal.Humidity);
                ExecuteCommand(serialPort, timeout, command);

                // TimeCreated is converted to UTC before the seconds since the Unix epoch are
                // taken; ToUniversalTime treats a value whose Kind is Unspecified as local time. A
                // time one day after the epoch is sent as 86400, and the int cast keeps whole
                // seconds only.
                var time = cal.TimeCreated;
                time = time.ToUniversalTime();
                var unixTime = (int)time.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                command = commandBuilder.GetOptoWriteCommand(23, unixTime);
                ExecuteCommand(serialPort, timeout, command);

                // Register 24 is set to 1 through the optode command, and field 24 of the
                // channel's EEPROM through the single-field command; both go out after all of the
                // values above.
                command = commandBuilder.GetOptoWriteCommand(24, 1);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetSetEepromCommandSingle(channel, 24, 1);
                ExecuteCommand(serialPort, timeout, command);
            }
            catch (Exception e)
            {
                Log.Error($"Set eeprom (optode) on device {deviceSerial}, channel {channel} failed");
                Log.Error($"Command: {command}");
                Log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Writes the same registers in the same order as the ICalibration overload, so a change to
        /// the sequence belongs in both.
        /// </summary>
        public void SetEepromOptode(string deviceSerial, BriteZaTwoPointCalibration cal, int channel)
        {
            string command = "";
            try
            {
                //phi must be in millidegrees phase angle -> * 1000
                command = commandBuilder.GetOptoWriteCommand(17, ((TwoPointCalibration)cal).Dphi0 * 1000);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetOptoWriteCommand(18, ((TwoPointCalibration)cal).Dphi100 * 1000);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetOptoWriteCommand(19, (int)((TwoPointCalibration)cal).TemperatureLow);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetOptoWriteCommand(20, (int)((TwoPointCalibration)cal).TemperatureHigh);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetOptoWriteCommand(21, (int)((TwoPointCalibration)cal).Pressure);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetOptoWriteCommand(22, (int)((TwoPointCalibration)cal).Humidity);
                ExecuteCommand(serialPort, timeout, command);

                int unixTime;
                var time = ((TwoPointCalibration)cal).TimeCreated;
                time = time.ToUniversalTime();
                unixTime = (int)time.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                command = commandBuilder.GetOptoWriteCommand(23, unixTime);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetOptoWriteCommand(24, 1);
                ExecuteCommand(serialPort, timeout, command);

                command = commandBuilder.GetSetEepromCommandSingle(channel, 24, 1);
                ExecuteCommand(serialPort, timeout, command);
            }
            catch (Exception e)
            {
                Log.Error($"Set eeprom (optode) on device {deviceSerial}, channel {channel} failed");
                Log.Error($"Command: {command}");
                Log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Starts the high-point optode calibration with a reply timeout of 6000, twice the default
        /// that CalibrateLowOptode uses. The reply is not inspected, and exceptions are logged.
        /// </summary>
        public void CalibrateHighOptode()
        {
            string command = "";
            try
            {
                command = commandBuilder.GetOptoCalibrateHighCommand(5, 5);
                string result = ExecuteCommand(serialPort, 6000, command);
            }
            catch (Exception e)
            {
                Log.Error($"CalibrateHighOptode on device {SerialNumber} failed");
                Log.Error($"Command: {command}");
                Log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Starts the low-point optode calibration with the default reply timeout; the reply is not
        /// inspected.
        /// </summary>
        public void CalibrateLowOptode()
        {
            string command = "";
            try
            {
                command = commandBuilder.GetOptoCalibrateLowCommand(5, 5);
                string result = ExecuteCommand(serialPort, timeout, command);
            }
            catch (Exception e)
            {
                Log.Error($"CalibrateLowOptode() on device {SerialNumber} failed");
                Log.Error($"Command: {command}");
                Log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Returns two values: index 0 from token 5 and index 1 from token 6 of the reply split on
        /// spaces and carriage returns. Consecutive separators produce empty tokens, which shift
        /// those positions. On an empty reply, too few tokens or an unparsable number, the slots
        /// not yet set keep 0.0; Double.Parse uses the current culture, so the expected decimal
        /// separator depends on it.
        /// </summary>
        public double[] ReadOptoCalibrateResult()
        {
            string command = "";
            double[] phaseOffset_Slope = new double[2];
            try
            {
                command = commandBuilder.OptoCalibrateResultPackage();
                string result = ExecuteCommand(serialPort, timeout, command);

                if (result != null && result.Length > 0)
                {
                    string[] x = result.Split(' ', '\r');
                    if (x != null)
                    {
                        Log.Info($"Read Opto calibrate result: {x[5]}  {x[6]}");
                        phaseOffset_Slope[0] = Double.Parse(x[5]);
                        phaseOffset_Slope[1] = Double.Parse(x[6]);
                    }
                    else
                        Log.Info($"FAILED to Read Opto calibrate result");
                }
            }
            catch (Exception e)
            {
                Log.Error($"ReadOptoCalibrateResult() on device {SerialNumber} failed");
                Log.Error($"Command: {command}");
                Log.Error(e.ToString());
            }
            return phaseOffset_Slope;
        }

        /// <summary>
        /// Refreshes the eeprom.
        /// </summary>
        /// <param name="icd">The icd.</param>
        /// <param name="channel">The channel.</param>
        public void refreshEeprom(ICOMDevice icd, int channel)
        {
            // Reads the EEPROM through this instance's port but stores the result in the matching
            // sensor of icd, which must be a MultimeterDevice with a sensor on that channel;
            // otherwise the cast or First throws to the caller.
            var eepResult = (EepromPackage)GetIPackage(serialPort, typeof(EepromPackage), commandBuilder.GetEepromCommand(channel));
            ((MultimeterSensor)((MultimeterDevice)icd).Sensors.First(s => s.ChannelNumber == channel)).SetEeprom((EepromPackage)eepResult);
        }

        /// <summary>
        /// Refreshes the eeprom optode.
        /// </summary>
        /// <param name="icd">The icd.</param>
        /// <param name="channel">The channel.</param>
        public void refreshEepromOptode(ICOMDevice icd, int channel)
        {
            // Same as refreshEeprom, but the package is applied with the optical EEPROM layout, as
            // channel 5 uses in UpdateSensorSpecific.
            var eepResult = (EepromPackage)GetIPackage(serialPort, typeof(EepromPackage), commandBuilder.GetEepromCommand(channel));
            ((MultimeterSensor)((MultimeterDevice)icd).Sensors.First(s => s.ChannelNumber == channel)).SetEepromOptical((EepromPackage)eepResult);
        }

        /// <summary>
        /// BriteZaEepromEventHandler
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="serial">The ser.</param>
        /// <param name="_event">The _event.</param>
        /// <param name="deviceSerial">The device serial.</param>
        public delegate void BriteZaEepromEventHandler(string channel, int serial,
                                                        EepromEvent _event, string deviceSerial);

        /// <summary>
        /// Gets / Sets if the device should emit events fired off eeprom reading 
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets / Sets if this device can accept external calibrations. E.g. Test and calibration devices.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool CanPushCalibrations { get; set; }

        /// <summary>
        /// EEPROMS the is connected.
        /// </summary>
        /// <value>
        /// <c>true</c> if [eep rom is connected]; otherwise, <c>false</c>.
        /// </value>
        public bool EEPromIsConnected { get; set; }

        /// <summary>
        /// Gets the connection port.
        /// </summary>
        /// <value>
        /// The connection port.
        /// </value>
        public string ConnectionPort { get; private set; }

        /// <summary>
        /// Gets the device description.
        /// </summary>
        /// <value>
        /// The device description.
        /// </value>
        public string DeviceDescription { get; private set; }

        /// <summary>
        /// Gets the type of the device.
        /// </summary>
        /// <value>
        /// The type of the device.
        /// </value>
        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public long Id { get; set; }

        /// <summary>
        /// Gets if the device is alive
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is alive; otherwise, <c>false</c>.
        /// </value>
        public bool IsAlive
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets the sensors.
        /// </summary>
        /// <value>
        /// The sensors.
        /// </value>
        public IEnumerable<ISensor> Sensors
        {
            // Returns the live list, so callers see later changes to the sensors' properties; a
            // later assignment to Sensors replaces the list itself.
            get { return _sensors; }
            set
            {
                // Every element is cast to MultimeterSensor, so a sequence holding any other
                // ISensor throws InvalidCastException, and a null value throws
                // ArgumentNullException from Select.
                _sensors = value.Select(s => (MultimeterSensor)s).ToList();
            }
        }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        /// <value>
        /// The serial number.
        /// </value>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Aloads the queue.
        /// </summary>
        /// <param name="channelSettings">The channel settings.</param>
        /// <exception cref="NotSupportedException"></exception>
        public void ALoadQueue(IList<ISensor> channelSettings)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// DOs the measure.
        /// </summary>
        public void DoMeasure()
        {
            // GetData runs first so UpdateSensorSpecific sees IsActive from the newest package. An
            // exception in GetData skips UpdateSensorSpecific for this tick, which leaves the
            // queued channels for the next tick, and is logged as a warning.
            try
            {
                this.GetData();
                UpdateSensorSpecific();
            }
            catch (Exception e)
            {
                Log.Warn("Error occured in BriteZa measuring", e);
            }
        }

        /// <summary>
        /// Get the active channels to know which channels are sensors
        /// </summary>
        private void getActiveChannels()
        {
        }

        /// <summary>
        /// Reads one data package from the device and passes the values to the sensors.
        /// </summary>
        private void GetData()
        {
            // One poll: the data command goes out, the reply is parsed into a DataPackage and,
            // when it contains Stox values, parsed a second time into DataPackageStox. Each
            // channel block below checks its own field, so parts missing from the reply are
            // skipped.
            string command = commandBuilder.GetDataCommand();

            string result = ExecuteCommand(serialPort, timeout, command);

            if (result != null && result.Length > 0)
            {
                var retObject = (DataPackage)commandReader.Reader(typeof(DataPackage), result);

                // Activity of channel 9 follows channel 8: when 8 is listed, 9 is appended, so {1,
                // 5, 8} becomes {1, 5, 8, 9} before the activity pass at the end.
                if (retObject != null && retObject.getactivechannels.Contains(8))
                {
                    int[] addChannel = new[] { 9 };
                    int[] newChannelCollection = retObject.getactivechannels.Concat(addChannel).ToArray();
                    retObject.getactivechannels = newChannelCollection;
                }

                // The Stox fields are parsed from a copy of the reply in which every "stoxzero "
                // loses its trailing space; the DataPackage above was parsed from the unmodified
                // reply.
                const string skey = "stoxzero";
                DataPackageStox sretObject = null;
                if (result.Contains(skey))
                {
                    var result2 = result.Replace(skey + " ", skey);
                    sretObject = (DataPackageStox)commandReader.Reader(typeof(DataPackageStox), result2);
                }

                if (retObject != null)
                {
                    // A reset reported by the device is only logged; the data in the same package
                    // is still processed.
                    if (retObject.resetdetect == 1)
                    {
                        Log.Error("Detected \"resetdetect\" from device!");
                    }
 
                    if (Sensors != null)
                    {
                        // All values from one package share this DateTime.Now timestamp.
                        DateTime newTimestamp = DateTime.Now;
                        SensorData sensorData;
                        double average;

                        // Channels 1 to 4 each publish the mean of their ADC samples and pass the
                        // raw samples on twice, once as the current set and once into the
                        // timestamped buffer; samples 10, 12 and 14 publish 12. These blocks call
                        // First without a presence check, so the mask must have created a sensor
                        // for every ADC channel that the device sends.
                        if (retObject.adc1 != null)
                        {
                            sensorData = new SensorData();
                            sensorData.Time = newTimestamp;
                            sensorData.ChannelNumber = 1;
                            average = retObject.adc1.Average();
                            sensorData.Value = average;

                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 1)).SensorValueExchange(sensorData);
                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 1)).SensorSampleValuesExchange(retObject.adc1);
                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 1)).AddToSamplesBuffer(retObject.adc1, newTimestamp);

                            if (sretObject != null && sretObject.stoxzero1.HasValue)
                            {
                                // A Stox value for channel 1 goes to the sensor whose
                                // StoxParentChannel is 1. Single requires exactly one such child,
                                // and that child is marked active.
                                var StoxRef = Sensors.Single(s => ((MultimeterSensor)s).StoxParentChannel == 1);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == StoxRef.ChannelNumber)).StoxSensorValueExchange(sretObject.stoxzero1.Value);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == StoxRef.ChannelNumber)).IsActive = true;
                            }
                        }

                        // Same steps as channel 1, for channel 2 and its Stox child; channels 3
                        // and 4 below repeat them again.
                        if (retObject.adc2 != null)
                        {
                            sensorData = new SensorData();
                            sensorData.Time = newTimestamp;
                            sensorData.ChannelNumber = 2;
                            average = retObject.adc2.Average();
                            sensorData.Value = average;

                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 2)).SensorValueExchange(sensorData);
                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 2)).SensorSampleValuesExchange(retObject.adc2);
                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 2)).AddToSamplesBuffer(retObject.adc2, newTimestamp);

                            if (sretObject != null && sretObject.stoxzero2.HasValue)
                            {
                                var StoxRef = Sensors.Single(s => ((MultimeterSensor)s).StoxParentChannel == 2);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == StoxRef.ChannelNumber)).StoxSensorValueExchange(sretObject.stoxzero2.Value);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == StoxRef.ChannelNumber)).IsActive = true;
                            }
                        }

                        if (retObject.adc3 != null)
                        {
                            sensorData = new SensorData();
                            sensorData.Time = newTimestamp;
                            sensorData.ChannelNumber = 3;
                            average = retObject.adc3.Average();
                            sensorData.Value = average;

                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 3)).SensorValueExchange(sensorData);
                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 3)).SensorSampleValuesExchange(retObject.adc3);
                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 3)).AddToSamplesBuffer(retObject.adc3, newTimestamp);

                            if (sretObject != null && sretObject.stoxzero3.HasValue)
                            {
                                var StoxRef = Sensors.Single(s => ((MultimeterSensor)s).StoxParentChannel == 3);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == StoxRef.ChannelNumber)).StoxSensorValueExchange(sretObject.stoxzero3.Value);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == StoxRef.ChannelNumber)).IsActive = true;
                            }
                        }

                        if (retObject.adc4 != null)
                        {
                            sensorData = new SensorData();
                            sensorData.Time = newTimestamp;
                            sensorData.ChannelNumber = 4;
                            average = retObject.adc4.Average();
                            sensorData.Value = average;

                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 4)).SensorValueExchange(sensorData);
                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 4)).SensorSampleValuesExchange(retObject.adc4);
                            ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 4)).AddToSamplesBuffer(retObject.adc4, newTimestamp);

                            if (sretObject != null && sretObject.stoxzero4.HasValue)
                            {
                                var StoxRef = Sensors.Single(s => ((MultimeterSensor)s).StoxParentChannel == 4);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == StoxRef.ChannelNumber)).StoxSensorValueExchange(sretObject.stoxzero4.Value);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == StoxRef.ChannelNumber)).IsActive = true;
                            }
                        }

                        // Phase comes as a single value, where NaN means none was sent, so it is
                        // not averaged. The status byte is passed on whether or not
                        // TryGetStatusByte succeeds.
                        if (!double.IsNaN(retObject.phi))
                        {
                            sensorData = new SensorData();
                            sensorData.Time = newTimestamp;
                            sensorData.ChannelNumber = 5;
                            sensorData.Value = retObject.phi;
                            byte status = 0;
                            OptodeStatusHelper.TryGetStatusByte(retObject.OPTO, out status);

                            if (Sensors.Any(s => s.ChannelNumber == 5))
                            {
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 5)).SensorValueExchange(sensorData);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 5)).OptodeStatusSensorValueExchange(status);
                            }
                        }

                        // Temperature is averaged like the ADC channels but is not added to the
                        // samples buffer.
                        if (retObject.temp != null)
                        {
                            if (Sensors.Any(s => s.ChannelNumber == 6))
                            {
                                sensorData = new SensorData();
                                sensorData.Time = newTimestamp;
                                sensorData.ChannelNumber = 6;
                                average = retObject.temp.Average();
                                sensorData.Value = average;

                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 6)).SensorSampleValuesExchange(retObject.temp);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 6)).SensorValueExchange(sensorData);
                            }
                        }

                        // The temperature type is checked on every package. Enum.TryParse accepts
                        // a member name or a number; text that parses to neither keeps the
                        // previous type, whose settings are then applied again. Only Temp_BriteZa
                        // and TP_Sensor change the calibration settings, and other types leave
                        // them as they were.
                        if (retObject.gettemptype != null)
                        {
                            if (Sensors.Any(s => s.ChannelNumber == 6))
                            {
                                var temperatureSensor = Sensors.First(s => s.ChannelNumber == 6) as MultimeterSensor;
                                BriteZaTemperatureSensorTypes _temptype;
                                if (Enum.TryParse(retObject.gettemptype, out _temptype))
                                {
                                    temperatureSensor.TemperatureType = _temptype;
                                }

                                if (temperatureSensor.TemperatureType == BriteZaTemperatureSensorTypes.Temp_BriteZa)
                                {
                                    temperatureSensor.CalibrationType = Foundation.CalibrationType.Linear;
                                    temperatureSensor.IsCalibrated = false;
                                    temperatureSensor.RawUnit = SensorUnit.NA;
                                }
                                else if (temperatureSensor.TemperatureType == BriteZaTemperatureSensorTypes.TP_Sensor)
                                {
                                    temperatureSensor.CalibrationType = Foundation.CalibrationType.Temperature;
                                    temperatureSensor.IsCalibrated = true;
                                    temperatureSensor.RawUnit = SensorUnit.Temperature;
                                    temperatureSensor.Unit = SensorUnit.Temperature;
                                }
                            }
                        }

                        // Pressure is a single value like phase. This block marks the sensor
                        // active, but the activity pass below sets IsActive again from
                        // getactivechannels.
                        if (!double.IsNaN(retObject.pres))
                        {
                            if (Sensors.Any(s => s.ChannelNumber == 7))
                            {
                                sensorData = new SensorData();
                                sensorData.Time = newTimestamp;
                                sensorData.ChannelNumber = 7;
                                double newPressure = retObject.pres;
                                sensorData.Value = newPressure;

                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 7)).SensorValueExchange(sensorData);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 7)).IsActive = true;
                            }
                        }

                        // The analog inputs take Ain1 for channel 8 and Ain2 for channel 9,
                        // averaged and buffered like channels 1 to 4, but only when the sensor
                        // exists.
                        if (retObject.Ain1 != null)
                        {
                            if (Sensors.Any(s => s.ChannelNumber == 8))
                            {
                                sensorData = new SensorData();
                                sensorData.Time = newTimestamp;
                                sensorData.ChannelNumber = 8;
                                average = retObject.Ain1.Average();
                                sensorData.Value = average;

                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 8)).SensorValueExchange(sensorData);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 8)).SensorSampleValuesExchange(retObject.Ain1);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 8)).AddToSamplesBuffer(retObject.Ain1, newTimestamp);
                            }
                        }

                        if (retObject.Ain2 != null)
                        {
                            if (Sensors.Any(s => s.ChannelNumber == 9))
                            {
                                sensorData = new SensorData();
                                sensorData.Time = newTimestamp;
                                sensorData.ChannelNumber = 9;
                                average = retObject.Ain2.Average();
                                sensorData.Value = average;

                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 9)).SensorValueExchange(sensorData);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 9)).SensorSampleValuesExchange(retObject.Ain2);
                                ((MultimeterSensor)Sensors.First(s => s.ChannelNumber == 9)).AddToSamplesBuffer(retObject.Ain2, newTimestamp);
                            }
                        }

                        // Final pass over all sensors: IsActive comes from getactivechannels,
                        // except for Analog-type sensors, which are set active. Because it runs
                        // after the blocks above, it also overrides the IsActive = true they set
                        // for pressure and Stox sensors. Inactive sensors get the value 0 at the
                        // shared timestamp, written after any real value published above.
                        for (int i = 0; i < Sensors.Count(); i++)
                        {
                            var channel = ((MultimeterSensor)Sensors.ElementAt(i)).ChannelNumber;
                            var isActive = retObject.getactivechannels.Contains(channel);
                            if (((MultimeterSensor)Sensors.ElementAt(i)).Type == SensorType.Analog)
                            {
                                ((MultimeterSensor)Sensors.ElementAt(i)).IsActive = true;
                            }
                            else
                            {
                                ((MultimeterSensor)Sensors.ElementAt(i)).IsActive = isActive;
                            }
                            if (!((MultimeterSensor)Sensors.ElementAt(i)).IsActive)
                            {
                                sensorData = new SensorData();
                                sensorData.Time = newTimestamp;
                                sensorData.ChannelNumber = ((MultimeterSensor)Sensors.ElementAt(i)).ChannelNumber;
                                sensorData.Value = 0;
                                ((MultimeterSensor)Sensors.ElementAt(i)).SensorValueExchange(sensorData);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="timeout">The timeout.</param>
        /// <param name="command">The command.</param>
        /// <param name="args">The arguments.</param>
        /// <returns></returns>
        private string ExecuteCommand(SerialPort port, int timeout, string command, params object[] args)
        {
            // Every request and reply exchange goes through here under _monitor; the null argument
            // is passed to DeviceUtils unchanged.
            lock (_monitor)
            {
                return deviceUtils.ExecuteCommand(port, timeout, null, command, args);
            }
        }

        /// <summary>
        /// Executes the reset command.
        /// </summary>
        /// <param name="port">The port.</param>
        private void ExecuteResetCommand(SerialPort port)
        {
            // The reset uses the same lock, so it waits for any command in progress.
            lock (_monitor)
            {
                deviceUtils.SendResetCommand(port);
            }
        }

        /// <summary>
        /// Connects this instance.
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            bool connected = false;

            return connected;
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        /// <returns></returns>
        public bool Disconnect()
        {
            bool disconnected = false;

            // Stops and drops the timer but, unlike StopIOBackground, leaves DeviceState and
            // _isStreamingStarted as they were.
            if (_dataStreamTimer != null)
            {
                _dataStreamTimer.Stop();
                _dataStreamTimer = null;
            }

            return disconnected;
        }

        /// <summary>
        /// Gets the battery status.
        /// </summary>
        /// <returns></returns>
        public int GetBatteryStatus()
        {
            int voltage = 100;

            return voltage;
        }

        /// <summary>
        /// Gets the external power status.
        /// </summary>
        /// <returns></returns>
        public string GetExtPowerStatus()
        {
            string extPower = "External";

            return extPower;
        }

        /// <summary>
        /// Gets the number of channels.
        /// </summary>
        /// <returns></returns>
        public int GetNumberOfChannels()
        {
            // Counts the sensors created, including Stox sensors added by UpdateSensorSpecific, so
            // the result can differ from ChannelCount.
            return _sensors.Count;
        }

        /// <summary>
        /// Gets the sensor.
        /// </summary>
        /// <param name="channelNr">The channel nr.</param>
        /// <returns></returns>
        public ISensor GetSensor(int channelNr)
        {
            // Indexes by list position, not ChannelNumber: with mask 97 the list holds channels 1,
            // 6 and 7, so GetSensor(1) returns the channel 6 sensor and GetSensor(7) throws
            // ArgumentOutOfRangeException.
            return _sensors[channelNr];
        }

        /// <summary>
        /// Ins the word.
        /// </summary>
        /// <param name="portNum">The port number.</param>
        /// <returns></returns>
        /// <exception cref="NotSupportedException"></exception>
        public int InWord(int portNum)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Outs the word.
        /// </summary>
        /// <param name="portNum">The port number.</param>
        /// <param name="portVal">The port value.</param>
        /// <exception cref="NotSupportedException"></exception>
        public void OutWord(int portNum, int portVal)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sends the initialize command.
        /// </summary>
        /// <returns></returns>
        public bool SendInitCommand()
        {
            bool initSend = true;

            return initSend;
        }

        /// <summary>
        /// Starts the background acquisition.
        /// </summary>
        /// <returns></returns>
        public bool StartIOBackground()
        {
            if (startStreaming)
            {
                // Start data stream from device
                Log.Debug("Starting data stream from device");
                // Each call builds a new timer with an interval of 990 ms; AutoReset is on by
                // default, so it keeps firing until it is stopped, and the first tick comes one
                // interval after Enabled is set.
                _dataStreamTimer = new Timer(990);
                _dataStreamTimer.Elapsed += DataStreamTimerElapsed;
                _dataStreamTimer.Enabled = true;
                _isStreamingStarted = true;

                DeviceState = BriteZaDeviceState.Started;
            }
            return true;
        }

        /// <summary>
        /// Stops the background acquisition.
        /// </summary>
        /// <returns></returns>
        public bool StopIOBackground()
        {
            // Only the timer is released; _isStreamingStarted stays true, and DeviceState changes
            // only when a timer existed.
            if (_dataStreamTimer != null)
            {
                _dataStreamTimer.Stop();
                _dataStreamTimer.Enabled = false;
                _dataStreamTimer = null;

                DeviceState = BriteZaDeviceState.Stopped;
            }
            return true;
        }

        /// <summary>
        /// Updates the channel settings.
        /// </summary>
        /// <param name="channel">The channel.</param>
        public void UpdateChannelSettings(int channel)
        {
        }

        /// <summary>
        /// Gets the i package.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="pack">The pack.</param>
        /// <param name="_command">The command.</param>
        /// <returns></returns>
        private IPackage GetIPackage(SerialPort port, Type pack, string _command)
        {
            // Used by all read-back requests in UpdateSensorHandler's processing and in the
            // refresh methods. It uses the field timeout on every call and returns null for a null
            // or empty reply, which callers must allow for.
            IPackage retObject = null;
            string command = _command;
            string result = ExecuteCommand(port, timeout, command);

            if (result != null && result.Length > 0)
            {
                CommandReader rdr = new CommandReader();
                retObject = (IPackage)rdr.Reader(pack, result);
            }

            return retObject;
        }

        /// <summary>
        /// Updates the channel settings.
        /// </summary>
        /// <param name="calibration">The calibration.</param>
        public void UpdateChannelSettings(BriteZaCalibration calibration)
        {
            try
            {
                // Sends the calibration command with channel 1; exceptions are logged rather than
                // passed on.
                var packageResult = GetIPackage(serialPort, typeof(CalibrationPackage), commandBuilder.GetCalibrationCommand(1, calibration));
            }
            catch (Exception e)
            {
                Log.Error(e.ToString());
            }
        }

        /// <summary>
        /// Resumes the device.
        /// </summary>
        public void ResumeDevice()
        {
            // Only a device that still has its timer, that is paused rather than stopped, is
            // restarted, and the port is reopened first if it is closed. A null port returns
            // before IsActive and DeviceState change.
            if (_dataStreamTimer != null)
            {
                if (serialPort == null)
                {
                    return;
                }

                if (!serialPort.IsOpen)
                    serialPort.Open();


                _dataStreamTimer.Start();
            }

            IsActive = true;
            DeviceState = BriteZaDeviceState.Started;
        }

        /// <summary>
        /// Pauses the device.
        /// </summary>
        public void PauseDevice()
        {
            // Timer.Stop does not wait for a tick already running, so that tick can still publish
            // a value after the NaN that ResetSensorData writes.
            if (_dataStreamTimer != null)
            {
                _dataStreamTimer.Stop();
                ResetSensorData();
            }
            IsActive = false;
            DeviceState = BriteZaDeviceState.Paused;
        }

        private void ResetSensorData()
        {
            if (Sensors != null && Sensors != null)
            {
                // Writes NaN to every sensor, stamped with SteadyClock.Now rather than the
                // DateTime.Now that GetData uses. One SensorData instance is reused for all
                // sensors, with only ChannelNumber changed between calls.
                DateTime newTimestamp = SteadyClock.Now;
                SensorData sensorData = new SensorData();
                sensorData.Time = newTimestamp;
                sensorData.Value = double.NaN;
                foreach (Sensor s in Sensors)
                {
                    sensorData.ChannelNumber = s.ChannelNumber;
                    ((MultimeterSensor)s).SensorValueExchange(sensorData);
                }
            }
        }

        /// <summary>
        /// Pings all channels with sensor serial numbers to checks that they are still connected   
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        private void CheckForOnline(string serialNumber)
        {
            for (int i = 1; i <= ChannelCount; i++)
            {
            }
        }

        /// <summary>
        /// Enumeration for states of a Multimeter BriteZaDAQ channel.
        /// </summary>
        public enum ConnectionState
        {
            /// <summary>
            /// Device halted 
            /// </summary>
            Halted,
            /// <summary>
            /// Device is ready for use
            /// </summary>
            Idle,
            /// <summary>
            /// Device is connected to a sensor
            /// </summary>
            Connected,
            /// <summary>
            /// Device is not connected to any sensor
            /// </summary>
            Disconnected
        }

        /// <summary>
        /// Event kinds carried as the third argument of BriteZaEepromEventHandler.
        /// </summary>
        public enum EepromEvent
        {
            /// <summary>
            ///   <para>
            /// Connected
            /// </para>
            /// </summary>
            Connected,
            /// <summary>
            ///   <para>
            /// Disconnected
            /// </para>
            /// </summary>
            Disconnected,
            /// <summary>
            ///   <para>
            /// Changed
            /// </para>
            /// </summary>
            Changed,
            /// <summary>
            ///   <para>
            /// Unknown
            /// </para>
            /// </summary>
            Unknown,
        }
    }
}
