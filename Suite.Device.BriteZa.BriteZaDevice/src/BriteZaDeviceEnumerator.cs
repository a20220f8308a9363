using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.BriteZa.Multimeter;
using Suite.Device.BriteZa.BriteZaDevice.Helper;
using Suite.Device.BriteZa.BriteZaDevice.ViewModels;
using Suite.Device.BriteZa.BriteZaDevice.Views;
using Suite.Device.BriteZa.BriteZaDuplexServiceInterface;
using Suite.Device.BriteZa.BriteZaServiceClient;
using Suite.Foundation;
using Suite.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace Suite.Device.BriteZa.BriteZaDevice
{
    public class BriteZaDeviceEnumerator : Interfaces.IDeviceEnumerator
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        const string ServiceEndpointUri = "http://localhost:9001/BriteZaService/BriteZaDuplexService";

        private BriteZaServiceClient.BriteZaServiceClient _proxy;
        private BriteZaDataExchange briteZaExchange;

        private System.Timers.Timer connectionTimer;
        private double connectionTimerInterval = 5000;


        List<BriteZa.BriteZaDuplexServiceInterface.BritezaDeviceObj> found_devices;

        private BriteZaServiceClient.BriteZaDuplexCallback briteZaListDuplexCallback = new BriteZaServiceClient.BriteZaDuplexCallback();

        private Version FirmwareVersion;
        private bool FirmwareNoticeDisplayed = false;

        public List<string> Exceptions { get; set; }

        public bool HasExceptions { get; set; }

        private bool receivingTx = false;

        public BriteZaDeviceEnumerator()
        {
            Log.Debug("BriteZaDeviceEnumerator() ctor!");
            Exceptions = new List<string>();
            briteZaExchange = new BriteZaDataExchange();
            // Measurement traffic handled by the data exchange also restarts the watchdog through
            // this delegate, so a link that only delivers measurements does not trigger
            // reconnects.
            briteZaExchange.reset_connection_delegate = new ResetBriteZaConnection(ResetConnectionTimer);
            runCommunication();
        }

        /// <summary>
        /// Only the parameterless constructor creates the watchdog timer. This one connects once
        /// without it, and with enumerate false it leaves Exceptions, the exchange and the proxy
        /// null.
        /// </summary>
        public BriteZaDeviceEnumerator(bool enumerate)
        {
            if (enumerate)
            {
                Exceptions = new List<string>();
                briteZaExchange = new BriteZaDataExchange();
                briteZaExchange.reset_connection_delegate = new ResetBriteZaConnection(ResetConnectionTimer);
                EstablishConnection();
            }
        }

        /// <summary>
        /// Each shutdown step has its own try, so a failure in one step does not skip the remaining
        /// ones. Disconnect repeats the close on the same proxy.
        /// </summary>
        ~BriteZaDeviceEnumerator()
        {
            try
            {
                Log.Info("BriteZaDeviceEnumerator destructor disconnect");
            }
            catch
            {

            }

            try
            {
                if (_proxy != null)
                    _proxy.Disconnect();
            }
            catch
            {
            }
            try
            {
                if (_proxy != null)
                    _proxy.Abort();
            }
            catch
            {
            }

            try
            {
                Disconnect();
            }
            catch
            {
            }
        }

        private void runCommunication()
        {
            Log.Debug("RunCommunication");
            // AutoReset is false, so the timer fires once after 5000 ms without a reset. The
            // Elapsed handler restarts it, which makes it a watchdog that retries about every 5 s
            // while the service stays silent.
            connectionTimer = new System.Timers.Timer(connectionTimerInterval);
            connectionTimer.AutoReset = false;
            connectionTimer.Elapsed += ConnectionTimer_Elapsed;
            Log.Debug("RunCommunication establish connection 1");
            EstablishConnection();
            Log.Debug("RunCommunication establish connection 2");
            connectionTimer.Enabled = true;
        }

        private void EstablishConnection()
        {
            Log.Debug("!!Establishconnection(!) - 1");
            InitializeClient();
            Log.Debug("!!Establishconnection(!) - 2");
        }

        public void DoBriteZaCheck(Version briteZaFirmwareVersion)
        {
            FirmwareVersion = briteZaFirmwareVersion;
            if (FirmwareVersion != null && found_devices != null)
            {
                CheckFirmwareVersions(found_devices);
            }
        }

        private void CheckFirmwareVersions(List<BritezaDeviceObj> devices)
        {
            // The warning is shown at most once per enumerator instance. Later device events or
            // version checks return here.
            if (FirmwareNoticeDisplayed) { return; }
            if (FirmwareVersion == null) { return; }

            Log.Info("Checking firmware versions!");

            var affected_devices = new List<BritezaDeviceObj>();
            var latest_matrix = FirmwareVersion;
            var affected_devices_text = new List<string>();
            foreach (BritezaDeviceObj device in devices)
            {
                // Only devices strictly older than the reference version are listed. A device
                // equal to it is not affected.
                if (device.BriteZaDeviceInfo.FwVersion < latest_matrix)
                {
                    affected_devices.Add(device);
                    affected_devices_text.Add($"{device.name} (Serial number: {device.serial} / firmware version: {device.BriteZaDeviceInfo.FwVersion})\r\n");
                }
            }

            if (affected_devices.Count > 0)
            {
                Log.Info("BriteZa firmware version is older than the newest revision. We will display a cautionary warning.");
                // Invoke blocks the calling thread until the modal dialog is closed. Setting the
                // flag first, inside the UI call, keeps a second check from opening another
                // dialog.
                Application.Current.Dispatcher.Invoke(() =>
                {

                    FirmwareNoticeDisplayed = true;

                    WarningDialogView firmwareWarningView = new Suite.Device.BriteZa.BriteZaDevice.Views.WarningDialogView();
                    var context = firmwareWarningView.DataContext as FirmwareWarningDialogViewModel;
                    context.AffectedDevicesTextList = affected_devices_text;
                    context.CloseWindow += (d, e) => { firmwareWarningView.Close(); };
                    // The owner is the currently active window, or null if none is active. In that
                    // case CenterOwner has no owner to center on.
                    firmwareWarningView.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
                    firmwareWarningView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    firmwareWarningView.ShowDialog();
                });
                Log.Debug("BriteZa firmware version is older than the newest revision. We will display a cautionary warning.");

            }
        }

        private void ConnectionTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Log.Debug("ConnectionTimer elapsed!");
            // The timer is re-armed before reconnecting because it does not repeat by itself. If
            // EstablishConnection fails, the next attempt still follows one interval later.
            ResetConnectionTimer();
            EstablishConnection();
        }

        /// <summary>
        /// Stop followed by Start restarts the countdown from the full interval, for example a
        /// callback 4.9 s after the last one pushes the next reconnect 5 s further out. With a null
        /// timer, which is the case after the (bool) constructor, this does nothing.
        /// </summary>
        private void ResetConnectionTimer()
        {
            Log.Debug("ResetConnectionTimer!");
            if (connectionTimer != null)
                connectionTimer.Stop();
            if (connectionTimer != null)
                connectionTimer.Start();
        }

        public bool ReceivingTX
        {
            get { return receivingTx; }
            private set
            {
                Log.Debug("Setting ReceivingTX to " + value);
                receivingTx = value;
            }
        }

        /// <summary>
        /// If Disconnect or Close throws, the proxy is aborted instead. The reference is cleared on
        /// both paths.
        /// </summary>
        public void Disconnect()
        {
            Log.Debug("BriteZaDeviceEnumerator Disconnect()");
            connectionTimer?.Stop();
            if (_proxy != null)
            {
                Log.Debug("DISCONNECT");
                try
                {
                    _proxy.Disconnect();
                    _proxy.Close();
                    _proxy = null;
                }
                catch
                {
                    _proxy.Abort();
                }
                finally
                {
                    _proxy = null;
                }
            }
        }

        private void InitializeClient()
        {
            Log.Debug("InitializeClient()");

            // The previous proxy is closed, or aborted if Close throws, before a new one replaces
            // it. In both cases the reference is cleared.
            if (_proxy != null)
            {
                try
                {
                    Log.Debug("InitializeClient() _proxy.Close()");
                    _proxy.Close();
                }
                catch
                {
                    _proxy.Abort();
                }
                finally
                {
                    _proxy = null;
                }
            }

            Log.Debug("InitializeClient() - 2");
            // A new callback object is built for every connection. Device and measurement events
            // are subscribed on that object, so callbacks from the previous proxy are no longer
            // handled here.
            briteZaListDuplexCallback = new BriteZaDuplexCallback();
            briteZaListDuplexCallback.DevicesServiceCallbackEvent += BriteZaListDuplexCallback_DevicesServiceCallbackEvent;
            briteZaListDuplexCallback.DeviceMeasurementEvent += briteZaExchange.BriteZaListDuplexCallback_DeviceMeasurementEvent;

            InstanceContext context = new InstanceContext(briteZaListDuplexCallback);
            WSDualHttpBinding duplexBinding = new WSDualHttpBinding(WSDualHttpSecurityMode.None);
            // The buffer pool and message size are raised to int.MaxValue (2147483647) so that
            // large device lists and memory dumps are not rejected by the default size limits.
            duplexBinding.MaxBufferPoolSize = int.MaxValue;// = 2147483647;
            duplexBinding.ReceiveTimeout = new TimeSpan(0, 5, 0);
            duplexBinding.MaxReceivedMessageSize = int.MaxValue;
            duplexBinding.SendTimeout = new TimeSpan(0, 5, 0);

            EndpointAddress briteZaEndpoint = new EndpointAddress(ServiceEndpointUri);

            _proxy = new BriteZaServiceClient.BriteZaServiceClient(context, duplexBinding, briteZaEndpoint);

            Log.Debug("InitializeClient() - 3");
            try
            {

                // Open and Connect run only for a proxy that is neither opening, open, closing nor
                // faulted. In practice that is the freshly built proxy in the Created state.
                if (_proxy.State != CommunicationState.Opened &&
                    _proxy.State != CommunicationState.Opening &&
                    _proxy.State != CommunicationState.Faulted &&
                    _proxy.State != CommunicationState.Closing)
                {
                    Log.Info("Proxy: " + _proxy.State);
                    Log.Info("Initialize briteza device proxy open");
                    _proxy.Open();
                    // Fault handlers are attached only after Open succeeds, so a failing Open is
                    // reported only through the catch below.
                    _proxy.InnerChannel.Faulted += InnerChannel_Faulted;
                    _proxy.InnerDuplexChannel.Faulted += InnerDuplexChannel_Faulted1;
                    _proxy.ChannelFactory.Faulted += ChannelFactory_Faulted1;

                    Log.Info("Initialize briteza device proxy connect");
                    _proxy.Connect();
                }
                else
                {
                    Log.Info("INIT proxy skipped Open + Connect! Reason: " + _proxy.State);
                }


            }
            catch (Exception ex)
            {
                Log.Info("Initialize briteza device proxy ex");
                Log.Error(ex);
            }

        }

        private void ChannelFactory_Faulted1(object sender, EventArgs e)
        {
            LogCommunicationFault(sender, nameof(ChannelFactory_Faulted));
        }

        private void InnerDuplexChannel_Faulted1(object sender, EventArgs e)
        {
            LogCommunicationFault(sender, nameof(InnerDuplexChannel_Faulted1));
        }

        private void InnerChannel_Faulted(object sender, EventArgs e)
        {
            LogCommunicationFault(sender, nameof(InnerChannel_Faulted));
        }

        private void LogCommunicationFault(object sender, string source)
        {
            var sb = new StringBuilder();

            sb.AppendLine($"[{source}] WCF communication fault detected");

            if (sender == null)
            {
                sb.AppendLine("Sender: <null>");
                Log.Error(sb.ToString());
                return;
            }

            sb.AppendLine($"Sender Type : {sender.GetType().FullName}");
            sb.AppendLine($"HashCode    : {sender.GetHashCode()}");

            if (sender is ICommunicationObject comObj)
            {
                sb.AppendLine($"State       : {comObj.State}");
            }

            // The fault sender is searched for an "Exception" property of any visibility. Senders
            // without one, or with a null value, are logged without exception details.
            var exProp = sender.GetType().GetProperty("Exception", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (exProp != null)
            {
                var ex = exProp.GetValue(sender) as Exception;
                if (ex != null)
                {
                    sb.AppendLine("Exception:");
                    sb.AppendLine(ex.ToString());
                }
            }

            Log.Error(sb.ToString());
        }

        private void BriteZaListDuplexCallback_DevicesServiceCallbackEvent(object sender, BriteZaServiceClient.UpdatedDevicesEventArgs e)
        {
            // Any device callback restarts the watchdog countdown, so a reconnect only happens
            // after a full interval with no device callbacks.
            ResetConnectionTimer();
            DeviceContract _dContract = e.device_contract;
            if (_dContract != null)
            {
                ParseDevices(_dContract);
            }
        }

        private void ParseDevices(DeviceContract _dContract)
        {
            try
            {
                Log.Info("Receiving data (BriteZaListDuplexCallback_DevicesServiceCallbackEvent)");

                // While this flag is set, FindDevices waits before reading the device list. The
                // finally block clears it on every path, including the early returns and
                // exceptions.
                ReceivingTX = true;
                DeviceContract deviceContract = _dContract;
                if (deviceContract != null)
                {
                    var addedDevices = deviceContract.AddedDevices;
                    var removedDevices = deviceContract.RemovedDevices;
                    var knownDevices = deviceContract.Devices;
                    // A status update refreshes only the channel named in the contract, and
                    // memory-read events are ignored. Both return early, so neither updates
                    // found_devices nor runs the firmware check.
                    if (deviceContract.deviceEvent == DeviceEvent.DeviceSettingsChanged)
                    {
                        updateDevice(knownDevices, deviceContract.Channel);
                        return;
                    }
                    else if (deviceContract.deviceEvent == DeviceEvent.eepromRead)
                    {
                        return;
                    }
                    else
                    {

                        foreach (BritezaDeviceObj d in knownDevices)
                        {
                            BriteZaMmm newDevice = new BriteZaMmm();

                            newDevice.DeviceDescription = d.description;
                            // Serials are left-padded with zeros to at least six characters, for
                            // example "1234" becomes "001234". Longer serials are kept as they
                            // are.
                            newDevice.SerialNumber = d.serial.PadLeft(6, '0');
                            newDevice.DisplayName = d.name;
                            newDevice.BriteZaDeviceInfo = d.BriteZaDeviceInfo;
                            if (newDevice.BriteZaDeviceInfo == null)
                            {
                                // If the service sends no device info, a placeholder with versions
                                // 2.0 is used so that the firmware comparison and later reads
                                // never meet a null.
                                DeviceInfo deviceinfo = new DeviceInfo(new Version(2, 0), new Version(2, 0), "-999999");
                                newDevice.BriteZaDeviceInfo = deviceinfo;
                            }
                            newDevice.calibrationDelegate += SendCalibration;
                            List<ISensor> sensors = new List<ISensor>();

                            foreach (DeviceSensor s in d.sensors)
                            {
                                // The channel category is first derived from the device name and
                                // channel number. It can be overridden further down by the type
                                // string the service sends.
                                BriteZaCommonSettingSensorType commonSensorType = BriteZaTypeInterpreter.GetDeviceChannelType(d.name, s.sensorChannelNumber);

                                ISensor sensor = new SwBriteZaMmmSensor(commonSensorType, s.sensorChannelNumber);
                                (sensor as SwBriteZaMmmSensor).settingDelegate += SendSensorSetting;
                                sensor.Comment = s.Comment;
                                sensor.IsCalibrated = s.IsCalibrated;
                                sensor.Number = s.sensorChannelNumber;
                                sensor.ChannelNumber = s.sensorChannelNumber;
                                (sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType = commonSensorType;
                                (sensor as SwBriteZaMmmSensor).Polarisation = s.Polarisation;
                                (sensor as SwBriteZaMmmSensor).PreAmp = (int)s.PreAmp;
                                (sensor as SwBriteZaMmmSensor).ANumber = s.ANumber;
                                (sensor as SwBriteZaMmmSensor).ANumberFactory = s.ANumberFactory;
                                (sensor as SwBriteZaMmmSensor).Name = s.Name;
                                (sensor as SwBriteZaMmmSensor).UseAnalogOut = s.AnalogOut;
                                (sensor as SwBriteZaMmmSensor).UseAnalogOutCalibrated = s.AnalogOutCalibrated;
                                (sensor as SwBriteZaMmmSensor).AnalogOutOffset = s.AnalogOutOffset;
                                (sensor as SwBriteZaMmmSensor).AnalogOutSlope = s.AnalogOutSlope;
                                (sensor as SwBriteZaMmmSensor).AnalogOutPressureCal = s.AnalogOutPressureCal;
                                (sensor as SwBriteZaMmmSensor).AnalogOutTemperatureCal = s.AnalogOutTemperatureCal;
                                (sensor as SwBriteZaMmmSensor).Offset = s.Offset;
                                (sensor as BriteZaMmmSensor).channelType = s.channeltype;

                                var calibrationType = s.CalibrationType;
                                var interference_k1 = s.Interference_k1;
                                var interference_c1 = s.Interference_c1;

                                SensorType sensorType;

                                if (commonSensorType == BriteZaCommonSettingSensorType.optode)
                                {
                                    if (s.EepromOptical != null)
                                    {
                                        SensorEeprom eeprom = new SensorEeprom(s.EepromOptical);
                                        (sensor as SwBriteZaMmmSensor).SetEepromOptical(eeprom);
                                    }
                                }
                                else if (commonSensorType == BriteZaCommonSettingSensorType.temperature)
                                {
                                    if (Enum.TryParse(s.TemperatureType, out BriteZaTemperatureSensorTypes tempSensorType))
                                    {
                                        (sensor as SwBriteZaMmmSensor).TemperatureType = tempSensorType;
                                    }
                                    // A temperature channel whose type string fails to parse keeps
                                    // its current TemperatureType. If that type is NONE, the
                                    // channel is marked uncalibrated.
                                    if ((sensor as SwBriteZaMmmSensor).TemperatureType == BriteZaTemperatureSensorTypes.None)
                                    {
                                        (sensor as SwBriteZaMmmSensor).CalibrationType = CalibrationType.Raw;
                                        (sensor as SwBriteZaMmmSensor).IsCalibrated = false;
                                    }
                                    else
                                    {
                                        (sensor as SwBriteZaMmmSensor).CalibrationType = CalibrationType.Raw;
                                        (sensor as SwBriteZaMmmSensor).IsCalibrated = true;
                                        (sensor as SwBriteZaMmmSensor).RawUnit = SensorUnit.Temperature;
                                        (sensor as SwBriteZaMmmSensor).Unit = SensorUnit.Temperature;

                                    }
                                }
                                else if (commonSensorType == BriteZaCommonSettingSensorType.analogin)
                                {
                                    (sensor as SwBriteZaMmmSensor).IsCalibrated = true;
                                    (sensor as SwBriteZaMmmSensor).CalibrationType = CalibrationType.Raw;
                                    (sensor as SwBriteZaMmmSensor).AnalogInDeviceSettings = s.AnalogInChannelSettings;
                                    (sensor as SwBriteZaMmmSensor).RawUnit = SensorUnit.Volt;
                                    (sensor as SwBriteZaMmmSensor).Unit = SensorUnit.Volt;
                                }
                                else
                                {
                                    if (s.Eeprom != null)
                                    {
                                        SensorEeprom eeprom = new SensorEeprom(s.Eeprom);
                                        (sensor as SwBriteZaMmmSensor).Eeprom = eeprom;
                                        Log.Info($"Received Eeprom data {eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_format_type)} {eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_preamp_setup)} {eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_field_preamp_setup)} {eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_field_temp_comp_aNumber1)} ...");
                                    }
                                }

                                try
                                {
                                    (sensor as BriteZaMmmSensor).DeviceSerial = newDevice.SerialNumber != null ? newDevice.SerialNumber : "0";
                                    (sensor as BriteZaMmmSensor).SensorSerial = s.sensorSerial != null ? s.sensorSerial : "-1";
                                    (sensor as BriteZaMmmSensor).IsActive = s.IsActive;
                                }
                                catch (Exception e)
                                {
                                    Log.Error(e);
                                }

                                // Optical channels report their raw value in percent. This is set
                                // after the category branches so that it is the value the sensor
                                // ends up with.
                                if (commonSensorType == BriteZaCommonSettingSensorType.optode)
                                {
                                    (sensor as BriteZaMmmSensor).RawUnit = SensorUnit.saturation;
                                }

                                // If the sensor type string does not parse, TryParse leaves
                                // default(SensorType), and that default is still applied to both
                                // the calibration type and the sensor type.
                                Enum.TryParse(s.sensorType, out sensorType);
                                (sensor as BriteZaMmmSensor).SetCalibrationType(sensorType);
                                (sensor as BriteZaMmmSensor).setSensorType(sensorType);

                                // A parseable common type from the service replaces the one
                                // derived from the device name. An unparseable one keeps the
                                // derived value.
                                if (Enum.TryParse(s.commonBriteZaType, out BriteZaCommonSettingSensorType commonSensor))
                                {
                                    (sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType = commonSensor;
                                }

                                // STOX values are read only when the final type is STOX A and the
                                // common type is MicroStox. The array must have at least four
                                // entries: [1] is the on time, [2] the off time and [3] == 1 means
                                // active. Index 0 is not read.
                                if (s.StoxSettings != null && sensor.Type == SensorType.STOX &&
                                    (sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.electrochemical)
                                {
                                    // The match ignores case, but Replace only substitutes the
                                    // exact spelling "STOX Reference". Other casings pass the
                                    // check and are left unchanged.
                                    if (sensor.Name.ToLower().Contains("stox reference"))
                                    {
                                        string sensorDescription = EnumHelper<SensorType>.GetEnumDescription(SensorType.STOX.ToString());
                                        string name = sensor.Name.Replace("STOX Reference", sensorDescription);
                                        (sensor as SwBriteZaMmmSensor).Name = name;
                                    }
                                    (sensor as SwBriteZaMmmSensor).CanStox = true;
                                    (sensor as SwBriteZaMmmSensor).StoxOnTimeSeconds = s.StoxSettings[1];
                                    (sensor as SwBriteZaMmmSensor).StoxOffTimeSeconds = s.StoxSettings[2];
                                    (sensor as SwBriteZaMmmSensor).StoxIsActive = s.StoxSettings[3] == 1 ? true : false;

                                }
                                sensors.Add(sensor);
                            }

                            newDevice.Sensors = sensors;

                            // Every full device event rebuilds the sensor objects from scratch and
                            // hands them to the data exchange. What happens to an already known
                            // serial is decided there.
                            briteZaExchange.AddToDeviceList(newDevice);
                        }
                    }
                }

                Log.Info("Received data processed.");
                // The device list is remembered so that DoBriteZaCheck can run the firmware check
                // later, when the reference version only arrives after the devices.
                found_devices = _dContract.Devices;
                CheckFirmwareVersions(_dContract.Devices);

            }

            catch (Exception ex)
            {
                Log.Error("ParseDevices ex: " + ex);
            }
            finally
            {
                ReceivingTX = false;
            }
        }

        private void SendPolarisationSetting(string device, string sensor, string setting, object value, int channel)
        {
            var client = GetClient();
            try
            {
                if (client != null && client.State != CommunicationState.Faulted)
                {
                    client.SetPolarisation(device, sensor, channel, int.Parse(value.ToString()));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                client?.Abort();
                _client = null;
            }
        }

        private void SendOffsetSetting(string device, string sensor, string setting, object value, int channel)
        {
            var client = GetClient();
            Log.Info("SendOffsetSetting");
            try
            {
                if (client != null && client.State != CommunicationState.Faulted)
                {
                    Log.Info("Client call");
                    client.SetOffset(device, sensor, channel, int.Parse(value.ToString()));
                    Log.Info("Client call end");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                client?.Abort();
                _client = null;
            }
        }

        private void UpdateBriteZaConfiguration(BriteZaServiceClient.BriteZaServiceClient client, string device, string sensor, string setting, object value, int channel)
        {
            // value must be an object[] of at least 15 entries in the order of the service call:
            // stox active, stox on and off times, polarisation, pre-amp, analog out, temperature
            // compensation, A number, offset, analog-out calibrated, analog-out offset and slope,
            // analog-out temperature and pressure calibration, and solubility compensation.
            var deviceConfigurationValues = (object[])value;
            bool stox_active = Convert.ToBoolean(deviceConfigurationValues[0]);
            int stox_on = Convert.ToInt32(deviceConfigurationValues[1]);
            int stox_off = Convert.ToInt32(deviceConfigurationValues[2]);
            int polarisation = Convert.ToInt32(deviceConfigurationValues[3]);
            int preamp = Convert.ToInt32(deviceConfigurationValues[4]);
            bool use_analog_out = Convert.ToBoolean(deviceConfigurationValues[5]);
            bool use_temp_comp = Convert.ToBoolean(deviceConfigurationValues[6]);
            float anumber = Convert.ToSingle(deviceConfigurationValues[7]);
            int offset = Convert.ToInt32(deviceConfigurationValues[8]);
            bool use_analog_out_calibrated = Convert.ToBoolean(deviceConfigurationValues[9]);
            double analog_out_offset = Convert.ToDouble(deviceConfigurationValues[10]);
            double analog_out_slope = Convert.ToDouble(deviceConfigurationValues[11]);
            bool use_analog_out_cal_temp = Convert.ToBoolean(deviceConfigurationValues[12]);
            bool use_analog_out_cal_pressure = Convert.ToBoolean(deviceConfigurationValues[13]);
            bool use_sol_comp = Convert.ToBoolean(deviceConfigurationValues[14]);
            // Conversion errors above are thrown before this try and reach the caller's catch,
            // which aborts the shared client.
            try
            {
                client.SetBriteZaConfiguration(device, sensor, channel,
                    stox_active, stox_on, stox_off, polarisation, preamp, use_analog_out, use_temp_comp,
                    anumber, offset, use_analog_out_calibrated, analog_out_offset, analog_out_slope, use_analog_out_cal_temp, use_analog_out_cal_pressure, use_sol_comp);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private void SendSensorSetting(string device, string sensor, string setting, object value, int channel)
        {
            var client = GetClient();
            try
            {
                if (client != null && client.State != CommunicationState.Faulted)
                {
                    // Settings are sent only on an Opened or Created client. A client in any other
                    // state drops the setting silently.
                    if (client.State == CommunicationState.Opened || client.State == CommunicationState.Created)
                    {
                        // Setting names are matched case-insensitively. Unknown names fall through
                        // to the default case and are ignored.
                        switch (setting.ToLower())
                        {
                            case "setuniampconfiguration":
                                UpdateBriteZaConfiguration(client, device, sensor, setting, value, channel);
                                break;

                            case "polarisation":
                                client.SetPolarisation(device, sensor, channel, int.Parse(value.ToString()));
                                break;

                            case "setoptoperiod":
                                client.SetOptoPeriod(device, sensor, channel, int.Parse(value.ToString()));
                                break;

                            case "gain":
                            case "preamp":
                                client.SetPreAmp(device, sensor, channel, int.Parse(value.ToString()));
                                break;

                            case "stox":
                            case "stoxon":
                            case "stoxoff":
                                // For all three STOX names, value must be an int[] laid out as [on
                                // time, off time, active flag]. This differs from the StoxSettings
                                // layout received from the service, where the same values sit at
                                // indices 1 to 3.
                                int[] stoxConfig = (int[])value;
                                int ontime = stoxConfig[0];
                                int offtime = stoxConfig[1];
                                bool active = stoxConfig[2] == 1 ? true : false;

                                client.SetStox(device, sensor, channel, ontime, offtime, active);
                                break;

                            case "analogout":
                                client.SetAnalogOut(device, sensor, channel, bool.Parse(value.ToString()));
                                break;

                            case "analogin":
                                client.SetAnalogIn(device, sensor, channel, bool.Parse(value.ToString()));
                                break;

                            case "analogoutcalibrated":
                                // value must be a double[] laid out as [active flag, pressure
                                // offset, temperature offset]. Only exactly 1 counts as active.
                                double[] arr = (double[])value;
                                double pressureOffset = arr[1];
                                double temperatureOffset = arr[2];
                                bool active_ = arr[0] == 1 ? true : false;

                                client.SetAnalogOutCalibrated(device, sensor, channel, active_, pressureOffset, temperatureOffset);
                                break;

                            case "offset":
                                client.SetOffset(device, sensor, channel, int.Parse(value.ToString()));
                                break;

                            case "usetemperaturecompensation":
                                client.SetTemperatureCompensation(device, sensor, channel, bool.Parse(value.ToString()));
                                break;

                            case "usetemperaturecompensationsolubility":
                                client.SetTemperatureCompensationSolubility(device, sensor, channel, bool.Parse(value.ToString()));
                                break;

                            case "anumber":
                                client.SetANumber(device, sensor, channel, float.Parse(value.ToString()));
                                break;
                            case "calibratehigh":
                                client.CalibrateHighOptode(device);
                                break;
                            case "calibratelow":
                                client.CalibrateLowOptode(device);
                                break;
                            case "readoptodecalibration":

                                // The result is read as [0] = dphi0 and [1] = dphi100. It is
                                // stored only if a known device has this serial, and the sensor is
                                // found by channel; First throws if that channel does not exist.
                                var dphi100dphi0 = client.ReadOptodeCalibrationResult(device);
                                if (briteZaExchange.BriteZaDevices.Any(d => d.SerialNumber == device) && briteZaExchange.BriteZaDevices.Any(d => d.SerialNumber == device))
                                {
                                    var sensorToSetCal = briteZaExchange.BriteZaDevices.First(d => d.SerialNumber == device && d.SerialNumber == device).Sensors.First(s => s.ChannelNumber == channel);
                                    (sensorToSetCal as SwBriteZaMmmSensor).Dphi0 = dphi100dphi0[0];
                                    (sensorToSetCal as SwBriteZaMmmSensor).Dphi100 = dphi100dphi0[1];
                                }
                                break;

                            default:

                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure aborts the client and drops the cached reference, so the next
                // setting builds a new client.
                Log.Error(ex);
                client?.Abort();
                _client = null;
            }
        }

        private BriteZaServiceClient.BriteZaServiceClient _client;
        private readonly object _clientLock = new object();
        private int debugCounter;

        /// <summary>
        /// The lock ensures that only one client is built at a time. An existing client is reused
        /// only while it is Opened; any other state, including Created, causes a new client to
        /// replace the cached one.
        /// </summary>
        private BriteZaServiceClient.BriteZaServiceClient GetClient()
        {
            lock (_clientLock)
            {
                if (_client != null &&
                    _client.State == CommunicationState.Opened)
                {
                    Log.Info("GetClient: Reusing existing open client");
                    return _client;
                }

                return CreateNewClient();
            }
        }

        private BriteZaServiceClient.BriteZaServiceClient CreateNewClient()
        {
            try
            {
                // This client gets its own callback object with no handlers attached, so callbacks
                // arriving on it are not passed to device parsing or measurement handling.
                var context = new InstanceContext(new BriteZaDuplexCallback());

                var duplexBinding = new WSDualHttpBinding(WSDualHttpSecurityMode.None)
                {
                    MaxBufferPoolSize = int.MaxValue,   // 2147483647
                    MaxReceivedMessageSize = int.MaxValue,
                    ReceiveTimeout = new TimeSpan(0, 5, 0),
                    SendTimeout = new TimeSpan(0, 5, 0),
                    OpenTimeout = new TimeSpan(0, 1, 0),
                    CloseTimeout = new TimeSpan(0, 1, 0)
                };

                // Reliable-session settings keep calls in order and let an idle session live 10
                // minutes. The send and receive timeouts are 5 minutes, and open and close are
                // limited to 1 minute.
                duplexBinding.ReliableSession.InactivityTimeout = new TimeSpan(0, 10, 0);
                duplexBinding.ReliableSession.Ordered = true;

                var endpoint = new EndpointAddress(ServiceEndpointUri);
                _client = new BriteZaServiceClient.BriteZaServiceClient(context, duplexBinding, endpoint);

                // Events auch hier setzen
                AttachEvents(_client);

                // The client is returned unopened, in the Created state. WCF opens it implicitly
                // on the first service call.
                Log.Info($"CreateNewClient: State before first use: {_client.State}");
                Log.Info($"CreateNewClient: State: {_client.State}");

                return _client;
            }
            catch (TimeoutException te)
            {
                Log.Error($"Timeout creating client: {te}");
                _client?.Abort();
                _client = null;
                throw;
            }
            catch (CommunicationException ce)
            {
                Log.Error($"CommunicationException creating client: {ce}");
                _client?.Abort();
                _client = null;
                throw;
            }
        }

        private void AttachEvents(BriteZaServiceClient.BriteZaServiceClient client)
        {
            client.InnerChannel.Faulted += InnerChannelOnFaulted;
            client.InnerDuplexChannel.Faulted += InnerDuplexChannelOnFaulted;
        }

        /// <summary>
        /// Unsubscribing can throw once the channel is gone. That is swallowed so the abort after
        /// it still runs.
        /// </summary>
        private void DetachEvents(BriteZaServiceClient.BriteZaServiceClient client)
        {
            try
            {
                client.InnerChannel.Faulted -= InnerChannelOnFaulted;
                client.InnerDuplexChannel.Faulted -= InnerDuplexChannelOnFaulted;
            }
            catch
            {
                // ignorieren – z.B. wenn InnerChannel nicht mehr gültig ist
            }
        }

        /// <summary>
        /// After a fault, the cached client is dropped under the same lock GetClient uses, so the
        /// next call builds a fresh client instead of reusing a faulted one.
        /// </summary>
        private void InnerChannelOnFaulted(object sender, EventArgs e)
        {
            Log.Warn("[InnerChannelOnFaulted] WCF fault detected - will recreate client on next call");
            lock (_clientLock)
            {
                if (_client != null)
                {
                    DetachEvents(_client);
                    _client.Abort();
                    _client = null;
                }
            }
        }

        private void InnerDuplexChannelOnFaulted(object sender, EventArgs e)
        {
            Log.Warn("[InnerDuplexChannelOnFaulted] WCF duplex fault - will recreate client on next call");
            lock (_clientLock)
            {
                if (_client != null)
                {
                    DetachEvents(_client);
                    _client.Abort();
                    _client = null;
                }
            }
        }

        private void InnerDuplexChannel_Faulted(object sender, EventArgs e)
        {
            LogCommunicationFault(sender, nameof(InnerDuplexChannel_Faulted));
        }

        private void BriteZaDuplexCallback_DevicesServiceCallbackEvent(object sender, BriteZaServiceClient.UpdatedDevicesEventArgs e)
        {
            LogCommunicationFault(sender, nameof(BriteZaDuplexCallback_DevicesServiceCallbackEvent));
        }

        private void ChannelFactory_Faulted(object sender, EventArgs e)
        {
            LogCommunicationFault(sender, nameof(ChannelFactory_Faulted));
        }

        private bool SendCalibration(string device, ICalibration calibration, int channel)
        {
            Log.Debug("Debug Counter: " + ++debugCounter);
            // The result stays false when no client is available, the state is unsuitable, the
            // type is not handled, or any exception is caught.
            bool result = false;
            var client = GetClient();
            try
            {
                if (client != null && client.State != CommunicationState.Faulted)
                {
                    if (client.State == CommunicationState.Opened || client.State == CommunicationState.Created)
                    {
                        // The calibration types are matched by exact runtime type, so a subclass
                        // of these types falls through to the later branches or sends nothing.
                        if (calibration.GetType() == typeof(BriteZaCalibration) || calibration.GetType() == typeof(NitrateCalibration))
                        {
                            (calibration as BriteZaCalibration).IdLocal = calibration.Id;
                            (calibration as BriteZaCalibration).SlopeLocal = (calibration as BriteZaCalibration).Slope;
                            (calibration as BriteZaCalibration).InterceptLocal = (calibration as BriteZaCalibration).Intercept;
                            (calibration as BriteZaCalibration).R2Local = (calibration as BriteZaCalibration).R2;
                            (calibration as BriteZaCalibration).TimeCreatedLocal = (calibration as BriteZaCalibration).TimeCreated;
                            (calibration as BriteZaCalibration).PolarisationLocal = (calibration as BriteZaCalibration).Polarisation;
                            (calibration as BriteZaCalibration).GainLocal = (calibration as BriteZaCalibration).Gain;
                            (calibration as BriteZaCalibration).anumberLocal = (calibration as BriteZaCalibration).ANumber;
                            (calibration as BriteZaCalibration).calibration_pressureLocal = (calibration as BriteZaCalibration).calibration_pressure;
                            (calibration as BriteZaCalibration).calibration_TempLocal = (calibration as BriteZaCalibration).calibration_Temp;
                            (calibration as BriteZaCalibration).TimeCreatedLocal = (calibration as BriteZaCalibration).TimeCreated;
                            (calibration as BriteZaCalibration).calibrationUnitLocal = (int)(calibration as BriteZaCalibration).Unit;
                            (calibration as BriteZaCalibration).Salinity = (calibration as BriteZaCalibration).Salinity;

                            // The interference and background values are copied into the fields
                            // that are sent. For a nitrate calibration, the background from the
                            // nitrate object overwrites the one copied here.
                            var tempCal = (calibration as BriteZaCalibration);
                            tempCal.Interference_K1_C1 = tempCal.Interference_k_c;
                            tempCal.Interference_K1_C1_2 = tempCal.Interference_k_c2;
                            tempCal.Interference_Cbg = (calibration as BriteZaCalibration).Interference_Cbg;

                            NitrateCalibration nCal = calibration as NitrateCalibration;
                            if (nCal != null)
                            {
                                // The default nitrate calibration type means "not set", and in
                                // that case the existing calibration type is kept.
                                tempCal.Calibration_type = nCal.nitrateCalibrationType != default(NitrateCalibrationType) ? (int)nCal.nitrateCalibrationType : tempCal.Calibration_type;
                                tempCal.Interference_Cbg = nCal.Cbg;
                            }

                            bool success;
                            if (nCal != null)
                            {
                                success = client.SetNitrateFieldCalibration(device, nCal, channel);
                            }
                            else
                            {
                                success = client.SetFieldCalibration(device, tempCal, channel);
                            }
                            // The cached client is closed after a field calibration, so the next
                            // GetClient call builds a new client.
                            client.Close();
                            Log.Debug("SetFieldCalibration result: " + success);
                            result = success;
                        }
                        else if (calibration.GetType() == typeof(BriteZaTwoPointCalibration))
                        {
                            // For the two optode calibrations, the result is true whenever the
                            // call does not throw. No service result is checked.
                            client.SetFieldCalibrationOptodeUni(device, calibration as BriteZaTwoPointCalibration, channel);
                            result = true;
                        }
                        else if (calibration.GetType() == typeof(TwoPointCalibration))
                        {
                            client.SetFieldCalibrationOptode(device, calibration as TwoPointCalibration, channel);
                            result = true;
                        }
                    }
                }
            }
            catch (CommunicationException ce1)
            {
                Log.Debug("DEBUG X");
                Log.Error("CommunicationException", ce1);
                client.Abort();
            }
            catch (TimeoutException te1)
            {
                Log.Debug("DEBUG X");
                Log.Error("TimeoutException", te1);
                client.Abort();
            }
            catch (Exception ex)
            {
                Log.Debug("DEBUG X");
                Log.Error(ex);
                client.Abort();
            }
            finally
            {
                client = null;
            }

            return result;
        }

        private void SetAnalogOut(string device, string serial, int channel, bool active)
        {
            var client = GetClient();
            try
            {
                if (client != null && client.State != CommunicationState.Faulted)
                {
                    client.SetAnalogOut(device, serial, channel, active);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                client?.Abort();
                _client = null;
            }
        }

        private void SetStoxActive(string device, string serial, int channel, bool active)
        {
            var client = GetClient();
            try
            {
                if (client != null && client.State != CommunicationState.Faulted)
                {
                    client.SetStoxActive(device, serial, channel, active);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                client?.Abort();
                _client = null;
            }
        }

        private void updateDevice(List<BritezaDeviceObj> _devices, int channel)
        {
            try
            {
                foreach (BritezaDeviceObj updatedDevice in _devices)
                {
                    try
                    {
                        BriteZaMmm device = null;
                        // If a device from the update is not known locally, the loop stops, and
                        // the devices after it in the list are not processed.
                        if (briteZaExchange.BriteZaDevices.Any(d => d.SerialNumber == updatedDevice.serial))
                        {
                            device = briteZaExchange.BriteZaDevices.Single(d => d.SerialNumber == updatedDevice.serial);
                        }
                        else
                        {
                            break; 
                        }

                        Log.Info(string.Format("Suite Consumer: Updating sensor details {0}, {1}", updatedDevice.serial, channel));
                        ISensor refreshedSensor = null;
                        DeviceSensor deviceSensor = null;

                        try
                        {
                            if (device.Sensors.Any(d => d.ChannelNumber == channel))
                            {
                                refreshedSensor = device.Sensors.First(d => d.ChannelNumber == channel);
                                // Single throws if the update holds the channel zero or several
                                // times. That is logged, and the device is then treated as having
                                // no matching sensor.
                                deviceSensor = updatedDevice.sensors.Single(g => g.sensorChannelNumber == refreshedSensor.ChannelNumber);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Debug(ex.ToString());
                        }

                        if (refreshedSensor != null && deviceSensor != null)
                        {
                            (refreshedSensor as SwBriteZaMmmSensor).ANumber = deviceSensor.ANumber;
                            (refreshedSensor as SwBriteZaMmmSensor).ANumberFactory = deviceSensor.ANumberFactory;
                            Enum.TryParse(deviceSensor.sensorType, out SensorType sensorType);
                            (refreshedSensor as SwBriteZaMmmSensor).SetCalibrationType(sensorType);
                            (refreshedSensor as SwBriteZaMmmSensor).setSensorType(sensorType);

                            if (Enum.TryParse(deviceSensor.commonBriteZaType, out BriteZaCommonSettingSensorType briteZaSensor))
                            {
                                (refreshedSensor as SwBriteZaMmmSensor).BriteZaCommonSensorType = briteZaSensor;
                            }
                            (refreshedSensor as SwBriteZaMmmSensor).DeviceSerial = device.SerialNumber;
                            (refreshedSensor as SwBriteZaMmmSensor).IsActive = deviceSensor.IsActive;
                            refreshedSensor.Name = deviceSensor.Name;
                            refreshedSensor.Number = deviceSensor.sensorChannelNumber;
                            refreshedSensor.ChannelNumber = deviceSensor.sensorChannelNumber;
                            (refreshedSensor as SwBriteZaMmmSensor).Polarisation = deviceSensor.Polarisation;
                            (refreshedSensor as SwBriteZaMmmSensor).PreAmp = (int)deviceSensor.PreAmp;
                            (refreshedSensor as SwBriteZaMmmSensor).UseAnalogOut = deviceSensor.AnalogOut;
                            (refreshedSensor as SwBriteZaMmmSensor).UseAnalogOutCalibrated = deviceSensor.AnalogOutCalibrated;
                            (refreshedSensor as SwBriteZaMmmSensor).AnalogOutOffset = deviceSensor.AnalogOutOffset;
                            (refreshedSensor as SwBriteZaMmmSensor).AnalogOutSlope = deviceSensor.AnalogOutSlope;
                            (refreshedSensor as SwBriteZaMmmSensor).AnalogOutPressureCal = deviceSensor.AnalogOutPressureCal;
                            (refreshedSensor as SwBriteZaMmmSensor).AnalogOutTemperatureCal = deviceSensor.AnalogOutTemperatureCal;
                            (refreshedSensor as SwBriteZaMmmSensor).Offset = deviceSensor.Offset;
                            (refreshedSensor as SwBriteZaMmmSensor).channelType = deviceSensor.channeltype;
                            (refreshedSensor as SwBriteZaMmmSensor).SensorSerial = deviceSensor.sensorSerial == null ? "0" : deviceSensor.sensorSerial;
                            (refreshedSensor as SwBriteZaMmmSensor).SensorSizeId = deviceSensor.SensorSize;
                            (refreshedSensor as SwBriteZaMmmSensor).SensorFittingId = deviceSensor.SensorFitting;

                            // A sensor without a type, or one already flagged as STOX-capable, is
                            // forced to STOX A on every status update. Its STOX values are read
                            // only when the service sends them.
                            if (refreshedSensor.Type == SensorType.None || (refreshedSensor as SwBriteZaMmmSensor).CanStox)
                            {

                                refreshedSensor.Type = SensorType.STOX;
                                (refreshedSensor as SwBriteZaMmmSensor).CanStox = true;

                                if (refreshedSensor.Name.ToLower().Contains("stox reference"))
                                {
                                    string sensorDescription = EnumHelper<SensorType>.GetEnumDescription(SensorType.STOX.ToString());
                                    string name = refreshedSensor.Name.Replace("STOX Reference", sensorDescription);
                                    refreshedSensor.Name = name;
                                }
                                if (deviceSensor.StoxSettings != null)
                                {
                                    (refreshedSensor as SwBriteZaMmmSensor).StoxOnTimeSeconds = deviceSensor.StoxSettings[1];
                                    (refreshedSensor as SwBriteZaMmmSensor).StoxOffTimeSeconds = deviceSensor.StoxSettings[2];
                                    (refreshedSensor as SwBriteZaMmmSensor).StoxIsActive = deviceSensor.StoxSettings[3] == 1 ? true : false;
                                    (refreshedSensor as SwBriteZaMmmSensor).CanStox = true;
                                }

                            }

                            if (((SwBriteZaMmmSensor)refreshedSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode)
                            {
                                if (deviceSensor.EepromOptical != null)
                                {
                                    SensorEeprom eeprom = new SensorEeprom(deviceSensor.EepromOptical);
                                    (refreshedSensor as SwBriteZaMmmSensor).SetEepromOptical(eeprom);
                                    Log.Info($"Received Eeprom data {eeprom.ReadEepromFieldOptical(SensorOpticalEeprom.reg5_format_type)} {eeprom.ReadEepromFieldOptical(SensorOpticalEeprom.reg5_serial_no)} {eeprom.ReadEepromFieldOptical(SensorOpticalEeprom.reg5_temp_comp_KSV_T)} {eeprom.ReadEepromFieldOptical(SensorOpticalEeprom.reg5_field_calibration_phi0)} ...");
                                }
                                refreshedSensor.RawUnit = SensorUnit.saturation;
                            }


                            if (((SwBriteZaMmmSensor)refreshedSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.temperature)
                            {
                                if (Enum.TryParse(deviceSensor.TemperatureType, out BriteZaTemperatureSensorTypes tempSensorType))
                                {
                                    (refreshedSensor as SwBriteZaMmmSensor).TemperatureType = tempSensorType;
                                }


                                // Temperature types other than NONE and INSTRUMENTTEMP keep their
                                // current calibration and units.
                                if ((refreshedSensor as SwBriteZaMmmSensor).TemperatureType == BriteZaTemperatureSensorTypes.None)
                                {
                                    (refreshedSensor as SwBriteZaMmmSensor).CalibrationType = CalibrationType.Raw;
                                    (refreshedSensor as SwBriteZaMmmSensor).IsCalibrated = false;
                                    (refreshedSensor as SwBriteZaMmmSensor).RawUnit = SensorUnit.Volt;
                                }
                                else if ((refreshedSensor as SwBriteZaMmmSensor).TemperatureType == BriteZaTemperatureSensorTypes.Temp_BriteZa)
                                {
                                    (refreshedSensor as SwBriteZaMmmSensor).CalibrationType = CalibrationType.Raw;
                                    (refreshedSensor as SwBriteZaMmmSensor).IsCalibrated = true;
                                    (refreshedSensor as SwBriteZaMmmSensor).RawUnit = SensorUnit.Temperature;
                                    (refreshedSensor as SwBriteZaMmmSensor).Unit = SensorUnit.Temperature;
                                }
                            }
                            if (((SwBriteZaMmmSensor)refreshedSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.analogin)
                            {
                                (refreshedSensor as SwBriteZaMmmSensor).IsCalibrated = true;
                                (refreshedSensor as SwBriteZaMmmSensor).CalibrationType = CalibrationType.Raw;
                                (refreshedSensor as SwBriteZaMmmSensor).AnalogInDeviceSettings = deviceSensor.AnalogInChannelSettings;
                                (refreshedSensor as SwBriteZaMmmSensor).RawUnit = SensorUnit.Volt;
                                (refreshedSensor as SwBriteZaMmmSensor).Unit = SensorUnit.Volt;
                                (refreshedSensor as SwBriteZaMmmSensor).Type = SensorType.Analog;
                            }
                            else if (deviceSensor.Eeprom != null)
                            {
                                SensorEeprom eeprom = new SensorEeprom(deviceSensor.Eeprom);
                                (refreshedSensor as SwBriteZaMmmSensor).Eeprom = eeprom;
                                Log.Info($"Received Eeprom data {eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_format_type)} {eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_preamp_setup)} {eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_field_preamp_setup)} {eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_field_temp_comp_aNumber1)} ...");

                            }

                            // Only the channel named in the update raises a memory event. An
                            // inactive sensor is reported as an insert, and an active one as a
                            // reset.
                            if (channel == refreshedSensor.ChannelNumber)
                            {
                                var eepromEvent = Multimeter.MultimeterDevice.EepromEvent.Changed;
                                if (!((SwBriteZaMmmSensor)refreshedSensor).IsActive)
                                {
                                    eepromEvent = Multimeter.MultimeterDevice.EepromEvent.Connected;
                                }
                                device?.EepromDelegate?.Invoke(((SwBriteZaMmmSensor)refreshedSensor).SensorSerial, refreshedSensor.ChannelNumber, eepromEvent, ((SwBriteZaMmmSensor)refreshedSensor).DeviceSerial);
                            }
                        }
                        else
                        {
                            Log.Debug("Sensor not found!");
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public IEnumerable<ICOMDevice> FindDevices()
        {
            try
            {
                var usb_devices = this.briteZaExchange.BriteZaDevices.Count;
                      Log.Info($"FindDevices call by enumerator. (Known devices {usb_devices}) (receiving data? {ReceivingTX})");

                // Device events arrive on another thread. Polling every 5 ms keeps the list from
                // being read while a device event is being applied.
                while (ReceivingTX)
                {
                    System.Threading.Thread.Sleep(5);
                }

                usb_devices = this.briteZaExchange.BriteZaDevices.Count;
                // With no known devices, the service is asked directly on up to two consecutive
                // calls. The next call resets the counter, so calls 1 and 2 query, call 3 does
                // not, and call 4 queries again.
                if (usb_devices == 0)
                {                   

                    if (retryCounter < retries)
                    {
                        retryCounter++;

                        // A failure here, including a null proxy, is caught below, and the current
                        // list is still returned.
                        DeviceContract deviceContract = _proxy.GetDevices();
                        ParseDevices(deviceContract);
                    }
                    else
                    {
                        retryCounter = 0;
                    }
                }
                else
                {
                    Log.Info($"List {usb_devices}");

                }
            }
            catch (Exception ex)
            {
                Log.Info("BriteZa Device enumeration ex: " + ex);
            }
            Log.Info("BriteZa Devices: " + this.briteZaExchange.BriteZaDevices?.Count());
            return briteZaExchange.BriteZaDevices;
        }

        private int retries = 2;
        private int retryCounter = 0;
    }
}
