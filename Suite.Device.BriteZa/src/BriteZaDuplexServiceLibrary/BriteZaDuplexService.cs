/*
 * Hosts one WCF service object that answers a plain HTTP read API (the V1_ members) and a duplex
 * API whose subscribed clients receive device lists and a live measurement stream. All hardware
 * access goes through a DeviceManager created in the constructor, which calls back into
 * UpdateSensor and AddDevice when devices change; those callbacks and the setters end by pushing a
 * freshly built DeviceContract to each open callback channel. Clients subscribe with Connect and
 * leave through Disconnect or when their channel faults or closes. The static callback list they
 * share is guarded by _sycnRoot. While the list is non-empty, a one-shot timer that re-arms itself
 * after each tick streams CreateMeasurementsPackage output to the clients. Setters first call the
 * device manager and then mirror the new value into the cached MultimeterSensor, so that later
 * contracts report it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.BriteZa.DeviceManager;
using Suite.Device.BriteZa.Multimeter;
using Suite.Device.BriteZa.Multimeter.Helpers;
using Suite.Device.BriteZa.BriteZaDuplexServiceInterface;
using Suite.Device.BriteZa.BriteZaDuplexServiceInterface.V1;
using Suite.Device.BriteZa.BriteZaServiceClient;

namespace Suite.Device.BriteZa.BriteZaDuplexServiceLibrary {
    // ConcurrencyMode is Multiple because we have a shared list we need to access thread-safe
    // InstanceContextMode is Single because it is the only way to comminucate with the windows service
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, IncludeExceptionDetailInFaults = true, AddressFilterMode = AddressFilterMode.Any)]

    public class BriteZaDuplexService : IBriteZaHttpApiServiceV1, IBriteZaDuplexService {
        /// <summary>
        /// Static, so it is shared by every instance in the process; the Single instance mode means
        /// one instance serves all sessions anyway. Connect, the faulted handler, Timer_Elapsed,
        /// updateDevice, addDevice and Disconnect remove entries under _sycnRoot, and removals
        /// iterate backwards or go through Remove, which returns false for entries already gone.
        /// </summary>
        protected static List<IBriteZaDuplexCallback> _callbackChannels = new List<IBriteZaDuplexCallback>();
        protected static List<string> _briteZaList = new List<string>();

        /// <summary>
        /// The single lock object for the callback list. It is static to match the static list, so
        /// every path that mutates the list serialises on the same monitor.
        /// </summary>
        protected static readonly object _sycnRoot = new object();
        /// <summary>
        /// The logger is keyed by reflection to the declaring type, so the log category follows the
        /// class even if it is renamed.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created and bound to its source in SetupEventLog. It must exist before
        /// SetupDeviceManager, Enumerate, Disconnect, updateDevice and the Get* members write to
        /// it, which is why the constructor sets it up first.
        /// </summary>
        protected System.Diagnostics.EventLog eventLog1;
        /// <summary>
        /// Owns all device discovery and hardware writes. It stays null if its constructor threw in
        /// SetupDeviceManager.
        /// </summary>
        protected DeviceManager.DeviceManager _deviceManager;

        
        /// <summary>
        /// Builds its answer from GetDevices, which goes through MakeDeviceContract and so lists
        /// only devices whose IsActive is true. Each BritezaDeviceObj is wrapped in the HTTP-facing
        /// BriteZaDevice type.
        /// </summary>
        public BriteZaDuplexServiceInterface.V1.BriteZaDevices V1_GetDevices() {
            // Content negotiation runs before any device work, so a client whose Accept header
            // rules out both JSON and XML gets 406 without touching the hardware layer.
            this.V1_SetResponseFormat();
            var devices = this.GetDevices().Devices;
            var httpDevices = new List<BriteZaDevice>();
            foreach (var device in devices) {
                httpDevices.Add(new BriteZaDevice(device));
            }
            var httpDevs = new BriteZaDevices();
            httpDevs.Devices = httpDevices;

            // An empty device list answers 404 instead of an empty array. The list can be empty
            // when MakeDeviceContract has just had to start discovery because nothing was known
            // yet.
            if(devices.Count == 0) {
                throw new System.ServiceModel.Web.WebFaultException<string>("No devices found", System.Net.HttpStatusCode.NotFound);
            }

             
            
            return httpDevs;
        }

        // read the LATEST sensor reading
        public BriteZaDuplexServiceInterface.V1.SensorReading V1_GetLatestValue(string deviceSerial,  string sensorSerial, string channelNumber) {
            // Exactly one selector must be given. For example, deviceSerial "A1" with sensorSerial
            // "S7" routes to the serial overload, and deviceSerial "A1" with channelNumber "3"
            // routes to the channel overload with 3. Both selectors give 400 as ambiguous, and
            // neither gives 400 from the final throw.
            this.V1_SetResponseFormat();

            // A missing device serial is rejected with 400 before either selector is examined.
            if(deviceSerial == null) {
                throw new System.ServiceModel.Web.WebFaultException<string>("Device serial cannot be null.", System.Net.HttpStatusCode.BadRequest);
            }

            // Giving both selectors is rejected rather than preferring one, so the caller never
            // gets a reading from a sensor it did not clearly pick.
            if (sensorSerial != null && channelNumber != null) {
                throw new System.ServiceModel.Web.WebFaultException<string>("sensorSerial and channelNumber cannot both be defined. Ambigious request.", System.Net.HttpStatusCode.BadRequest);
            }

            if (sensorSerial != null) {
                return V1_GetLatestValue(deviceSerial, sensorSerial);
            }

            if (channelNumber != null) {
                int chan = 0;
                // TryParse uses the current culture and accepts surrounding whitespace and a sign.
                // Input such as "2" parses to 2, while "two" or "2.5" fails and becomes 400.
                if(Int32.TryParse(channelNumber, out chan)) {
                    return V1_GetLatestValue(deviceSerial, chan);
                } else {
                    throw new System.ServiceModel.Web.WebFaultException<string>("Channel number has an invalid format", System.Net.HttpStatusCode.BadRequest);
                }
            }

            // Reached only when both sensorSerial and channelNumber are null.
            throw new System.ServiceModel.Web.WebFaultException<string>("Parameters have invalid values", System.Net.HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// Finds the device by serial and then the sensor by serial, taking the first match of
        /// each. Not-found cases become 404 WebFaultExceptions, and anything else thrown inside
        /// becomes 500 with the original message.
        /// </summary>
        private BriteZaDuplexServiceInterface.V1.SensorReading V1_GetLatestValue(string deviceSerial, string sensorSerial) {
            double value = 0.0;
            try {
                var devices = this._deviceManager.GetDevices();
                // Any followed by First walks the device list twice. The cast through as means
                // each element is expected to be a MultimeterDevice; any other type is
                // dereferenced as null inside the lambda.
                if (devices.Any(d => (d as MultimeterDevice).SerialNumber == deviceSerial)) {
                    var device = (MultimeterDevice)devices.First(d => (d as MultimeterDevice).SerialNumber == deviceSerial);

                    if (device.Sensors.Any(s => (s as MultimeterSensor).SerialNumber == sensorSerial)) {
                        // GetLastValue is called with the arguments 0 and 1, the same pair used by
                        // the channel overload and GetDeviceSensorValue.
                        value = device.Sensors.First(s => (s as MultimeterSensor).SerialNumber == sensorSerial).GetLastValue(0d, 1d);
                    } else {
                        throw new System.ServiceModel.Web.WebFaultException<string>(String.Format("No sensors found with serial number {0}", sensorSerial), System.Net.HttpStatusCode.NotFound);
                    }
                    
                } else {
                    throw new System.ServiceModel.Web.WebFaultException<string>(String.Format("No devices found with serial number {0}", deviceSerial), System.Net.HttpStatusCode.NotFound);
                }
            } 
            catch (Exception exp) {
                // A 404 raised just above is logged and rethrown as is, so its status code
                // survives. Only unexpected exceptions are converted to 500 in the next branch.
                if (exp is System.ServiceModel.Web.WebFaultException<string>) {
                    Log.Error(exp.ToString());
                    throw exp;
                }
                Log.Error(exp.ToString());
                throw new System.ServiceModel.Web.WebFaultException<string>(exp.Message, System.Net.HttpStatusCode.InternalServerError);
            }
            // double.ToString() formats with the current culture, so the decimal separator in
            // Reading follows the host's locale settings.
            return new BriteZaDuplexServiceInterface.V1.SensorReading() { 
                Reading = value.ToString()
            };
        }

        /// <summary>
        /// Same flow as the serial overload, but the sensor is chosen by ChannelNumber. If several
        /// sensors share the channel, the first in the device's Sensors order wins.
        /// </summary>
        private BriteZaDuplexServiceInterface.V1.SensorReading V1_GetLatestValue(string deviceSerial, int channelNumber ) {
            double value = 0.0;
            try {
                var devices = this._deviceManager.GetDevices();
                if (devices.Any(d => (d as MultimeterDevice).SerialNumber == deviceSerial)) {
                    var device = (MultimeterDevice)devices.First(d => (d as MultimeterDevice).SerialNumber == deviceSerial);

                    // A channel number that no sensor on the device uses, including negative or
                    // out-of-range numbers, ends in the 404 below.
                    if (device.Sensors.Any(s => (s as MultimeterSensor).ChannelNumber == channelNumber)) {
                        value = device.Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channelNumber).GetLastValue(0d, 1d);
                    } else {
                        throw new System.ServiceModel.Web.WebFaultException<string>(String.Format("Found no sensors connected to channel {0}, or channel number is invalid", channelNumber), System.Net.HttpStatusCode.NotFound);
                    }
                    
                } else {
                    throw new System.ServiceModel.Web.WebFaultException<string>(String.Format("No devices found with serial number {0}", deviceSerial), System.Net.HttpStatusCode.NotFound);
                }
            } 
            catch (Exception exp) {
                if (exp is System.ServiceModel.Web.WebFaultException<string>) {
                    Log.Error(exp.ToString());
                    throw exp;
                } else {
                    Log.Error(exp.ToString());
                    throw new System.ServiceModel.Web.WebFaultException<string>(exp.Message, System.Net.HttpStatusCode.InternalServerError);
                }
                
            }
            return new BriteZaDuplexServiceInterface.V1.SensorReading() {
                Reading = value.ToString()
            };
        }

        /// <summary>
        /// Sets OutgoingResponse.Format from the request's Accept header, preferring JSON. If
        /// neither JSON nor XML is acceptable, it throws 406 with a message listing the three
        /// supported media types.
        /// </summary>
        private void V1_SetResponseFormat() {
            WebOperationContext context = WebOperationContext.Current;
            // A blank or missing Accept header counts as accepting anything. Otherwise the header
            // is split on commas and each segment is parsed; a segment that Parse cannot read
            // throws FormatException out of the operation.
            bool IsAcceptable(string mediaType) => string.IsNullOrWhiteSpace(context.IncomingRequest.Accept) || context.IncomingRequest.Accept.Split(',').Any(segment => {
                string parsed = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(segment).MediaType;
                return parsed == mediaType || parsed == "*/*" || parsed == mediaType.Split('/')[0] + "/*";
            });

            // Kept only so the 406 message can echo back what the client asked for.
            string requestedType = context.IncomingRequest.Accept;

            // the API specification NEEDS json with stream to be in this format "application/json"
            // we only use json for all endpoints
            string jsonType = "application/json";
            string textXmlType = "text/xml";
            string appXmlType = "application/xml";
            

            // With Stream, device MUST choose JSON format
            if (IsAcceptable(jsonType)) {
                context.OutgoingResponse.Format = WebMessageFormat.Json;
                return;
            }

            // Format xml requested "application/xml" or text/xml
            if (IsAcceptable(textXmlType) || IsAcceptable(appXmlType)) {
                // XML is chosen only when JSON is not acceptable. For example, "text/xml" alone
                // gives XML, while "image/png" falls through to the 406 below.
                context.OutgoingResponse.Format = WebMessageFormat.Xml;
                return;
            }

            // We don't support the requested format
            throw new System.ServiceModel.Web.WebFaultException<string>(
                String.Format("The requested response format {0} is not available. \n" +
                "Currently the only supported response formats are: \n" +
                "{1}  {2}  {3}",
                requestedType, jsonType, textXmlType, appXmlType ),
                System.Net.HttpStatusCode.NotAcceptable
            );
        }

        /// <summary>
        /// Initialised with an empty delegate, so raising it in SendStatusMessageEx never needs a
        /// null check even with no subscribers.
        /// </summary>
        public event DeviceHostEventHandler deviceHostEvent = delegate { };

        /// <summary>
        /// The order is required: SetupDeviceManager writes to eventLog1, so the event log must be
        /// created and bound first.
        /// </summary>
        public BriteZaDuplexService() {
            SetupEventLog();
            eventLog1.WriteEntry("BriteZa WCF service ctor");
            SetupDeviceManager();
        }

        /// <summary>
        /// Device-manager callback for a changed sensor. It finds the device by serial and, if
        /// found, broadcasts an updated contract for the given channel through updateDevice.
        /// </summary>
        protected void UpdateSensor(string device, int channel)
        {
            Log.Info($"Distribution: Updating sensor details {device}, {channel}");
            // The device manager is handed this method in its constructor and can call it before
            // new DeviceManager(...) has returned. In that case _deviceManager is still
            // unassigned, and the event is dropped with a warning.
            if (_deviceManager == null)
            {
                Log.Warn("UpdateSensor fired before DeviceManager was initialised; skipping premature distribution.");
                return;
            }
            var list = _deviceManager.GetDevices();
            if (list == null) return;

            // The null-conditional access means a non-multimeter entry yields a null serial, which
            // never equals a real serial, so it is skipped instead of throwing.
            var updatedDevice = list.FirstOrDefault(d => (d as MultimeterDevice)?.SerialNumber == device);
            if (updatedDevice != null)
            { 
                updateDevice(updatedDevice, channel);
            }
               
        }

         /// <summary>
         /// Device-manager callback for a newly found device. It looks up the device by serial and
         /// broadcasts a DeviceAdded contract through addDevice; the channel argument does not
         /// reach the broadcast.
         /// </summary>
         protected void AddDevice(string device, int channel)
         {
            Log.Info($"Distribution: Adding devce/sensor details {device}");
            if (_deviceManager == null)
            {
                Log.Warn("AddDevice fired before DeviceManager was initialised; skipping premature distribution.");
                return;
            }
            var list = _deviceManager.GetDevices();
            if (list == null) return;

            // An unknown serial, for example one already gone from the list, produces no
            // broadcast.
            var addedDevice = list.FirstOrDefault(d => (d as MultimeterDevice)?.SerialNumber == device);
            if(addedDevice != null) {
                addDevice(addedDevice);
            }
                

         }

        /// <summary>
        /// Creates the DeviceManager and registers UpdateSensor and AddDevice as its change
        /// callbacks. Construction failures are logged and swallowed, so the service still starts
        /// with _deviceManager left null.
        /// </summary>
        protected void SetupDeviceManager() {
            Log.Info("BriteZaWindowsService SetupDeviceManager");
            eventLog1.WriteEntry("Setting up device manager");

            try {
                // Method groups are passed as the callbacks, so the device manager calls back into
                // this instance, on whatever thread it raises them from.
                _deviceManager = new DeviceManager.DeviceManager(UpdateSensor, AddDevice);
            } catch(Exception e) {
                // Only the message is logged here, not the stack trace. The following DONE entries
                // are written whether or not construction succeeded.
                Log.Error($"SetupDeviceManager() ex: {e.Message}");
            }

            
            Log.Debug("BriteZaWindowsService SetupDeviceManager - DONE");
            eventLog1.WriteEntry("Setting up device manager - DONE");
        }

        /// <summary>
        /// Looks up a device and then a sensor by serial and returns its latest value. It returns 0
        /// when either serial is unmatched or when anything throws, so a real reading of 0 cannot
        /// be told apart from a miss.
        /// </summary>
        protected double GetDeviceSensorValue(string deviceSerial, string sensorSerial) {
            double value = 0;
            try {
                IEnumerable<ICOMDevice> devices = _deviceManager.GetDevices();
                if (devices.Any(d => (d as MultimeterDevice).SerialNumber == deviceSerial)) {
                    var device = (MultimeterDevice)devices.First(d => (d as MultimeterDevice).SerialNumber == deviceSerial);

                    if (device.Sensors.Any(s => (s as MultimeterSensor).SerialNumber == sensorSerial)) {
                        value = device.Sensors.First(s => (s as MultimeterSensor).SerialNumber == sensorSerial).GetLastValue(0d, 1d);
                    }
                        
                }
            } catch (Exception exp) {
                Log.Error(exp.ToString());
            }
            return value;
        }

        /// <summary>
        /// Asks the device manager to start a new discovery pass. Devices found later reach
        /// subscribers through the AddDevice callback.
        /// </summary>
        public void Enumerate() {
            Log.Info("BriteZaWindowsService Enumerate->StartDiscovery");
            eventLog1.WriteEntry("Enumerate->StartDiscovery");
            _deviceManager.StartDiscovery();
        }

        /// <summary>
        /// Raises deviceHostEvent synchronously on the caller's thread with the given message and
        /// timestamp.
        /// </summary>
        public void SendStatusMessageEx(string msg, DateTime datetime) {
            deviceHostEvent(this, new DeviceHostEventArgs(msg, datetime));
        }

        /// <summary>
        /// Binds eventLog1 to a fixed source in the Application log, registering the source on
        /// first run.
        /// </summary>
        private void SetupEventLog() {
            string eventLogSource = "Cyveto BriteZa WCF Service";
            string eventLogName = "Application";

            eventLog1 = new System.Diagnostics.EventLog();
            // On Windows, checking for and creating an event source can require administrative
            // rights. If the service account lacks them, the constructor fails here.
            if (!System.Diagnostics.EventLog.SourceExists(eventLogSource)) {
                System.Diagnostics.EventLog.CreateEventSource(eventLogSource, eventLogName);
            }
            eventLog1.Source = eventLogSource;
            eventLog1.Log = eventLogName;
        }

        /// <summary>
        /// Registers the calling client's callback channel. The new channel gets the current device
        /// list, and the measurement stream starts. Exceptions are logged and not rethrown.
        /// </summary>
        public void Connect() {
            try {
                Log.Debug("WCF service Connect");

                // The callback proxy comes from the current session's operation context, so
                // Connect must be called over a duplex binding by the client that wants the
                // callbacks.
                IBriteZaDuplexCallback cb = OperationContext.Current.GetCallbackChannel<IBriteZaDuplexCallback>();
                // The hash is used only to correlate log lines for this channel across Connect,
                // faults and fan-out.
                int cbHash = cb.GetHashCode();
                Log.Debug($"GetCallbackChannel completed ({cbHash})");

                // Register for TWO different events on the callback channel.
                ICommunicationObject channel = (ICommunicationObject)cb;
                // Wiring Closed to the same handler means a client that closes cleanly is removed
                // too, not only one whose channel faults.
                channel.Faulted += this.BriteZaDuplexService_Faulted;
                channel.Closed  += this.BriteZaDuplexService_Faulted;

                lock (_sycnRoot)
                {
                    Log.Debug($"Lock_sycnRoot ({cbHash})");

                    // Purge any dead channels before the dup-check,
                    // so the client's freshly-created callback channel is not
                    // rejected as a duplicate of an already-faulted entry.
                    for (int i = _callbackChannels.Count - 1; i >= 0; i--)
                    {
                        // Closing is treated as dead as well as Faulted and Closed. This purge is
                        // wider than the fault handler, which only removes the sender.
                        var state = ((ICommunicationObject)_callbackChannels[i]).State;
                        if (state == CommunicationState.Faulted ||
                            state == CommunicationState.Closed ||
                            state == CommunicationState.Closing)
                        {
                            Log.Warn("Connect: Purging dead channel " +
                                $"{_callbackChannels[i].GetHashCode()} (State: {state})");
                            _callbackChannels.RemoveAt(i);
                        }
                    }

                    // Contains uses the proxy's equality. A reconnect over the same session is
                    // therefore ignored, while a new session adds a second entry.
                    if (!_callbackChannels.Contains(cb))
                        {
                        _callbackChannels.Add(cb);
                        Log.Info($"Added Callback Channel: {cbHash} " +
                            $"(channels: {_callbackChannels.Count})");

                        // Send on the channel we just verified is Opened.
                        if (channel.State == CommunicationState.Opened)
                        {
                            // The initial list is sent while the lock is held, so a concurrent
                            // updateDevice or fan-out cannot interleave with it on this channel.
                            cb.SendDeviceList(MakeDeviceContract());
                        }
                        else
                        {
                            Log.Error($"DIDN'T Send device list - State: {channel.State} ({cbHash})");
                        }
                    }
                    else
                    {
                        Log.Debug($"DIDN'T add callback channel - already exists ({cbHash})");
                    }
                    Log.Debug($"Releasing Lock_sycnRoot ({cbHash})");
                }
                        
                Log.Debug("WCF service Connect 2!");

                // if we have callbackchannels to subscribing clients, we start streaming
                // otherwise we have to wait for connection before we can subscribe
                if (_callbackChannels.Count > 0) {
                    // startStreaming either creates the timer or restarts the existing one, so
                    // calling it on every Connect, including duplicate ones, does not stack
                    // timers.
                    startStreaming();
                }
            }
            catch (Exception ex) {
                // Log the failure but do NOT rethrow. Letting it propagate
                // out of the Connect operation would fault the whole inbound
                // service channel rather than just this one callback.
                Log.Error($"BriteZaDuplexService Connect ex: {ex.ToString()}");
            }
            
        }

        /// <summary>
        /// Runs on Faulted or Closed of a registered callback channel. It removes that channel and
        /// stops the stream when none remain.
        /// </summary>
        private void BriteZaDuplexService_Faulted(object sender, EventArgs e)
        {
            // sender is this client's callback channel (the ICommunicationObject
            // we subscribed with). Remove exactly it.
            IBriteZaDuplexCallback cb = sender as IBriteZaDuplexCallback;
            // The sender is the callback proxy itself, because the handler was attached to that
            // object cast to ICommunicationObject.
            if (cb == null)
            {
                Log.Warn("BriteZaDuplexService_Faulted: sender was not an " +
                    $"IBriteZaDuplexCallback: {sender}");
                return;
            }

            // Grab the hash BEFORE removal.
            int cbHash = cb.GetHashCode();

            bool removed;
            int remaining;
            lock (_sycnRoot)
            {
                // Remove returns false if Connect, Disconnect, Timer_Elapsed or a send failure
                // already dropped the channel. The count is read under the same lock so it matches
                // the removal.
                removed = _callbackChannels.Remove(cb);
                remaining = _callbackChannels.Count;
            }

            // Already removed elsewhere; nothing to do.
            if (!removed)
                return;

            Log.Warn($"BriteZaDuplexService_Faulted: removed faulted channel {cbHash} " +
                $"(channels remaining: {remaining})");

            // Stopping happens only on the transition to zero that this handler caused. Removals
            // on other paths leave the timer running.
            if (remaining == 0) {
                stopStreaming();
            }
        }

        /// <summary>
        /// Builds a DeviceAdded contract holding one device. It copies a smaller set of sensor
        /// fields than the other builders, with no units, calibration or interference values. On an
        /// exception it returns whatever was filled in so far.
        /// </summary>
        private DeviceContract MakeAddedDeviceContract(ICOMDevice updatedDevice)
        {
            Log.Debug("MakeAddedDeviceContract() called");
            DeviceContract package = new DeviceContract();
            
            try
            {
                package.Devices = new List<BritezaDeviceObj>();
                package.deviceEvent = DeviceEvent.DeviceAdded;

                BritezaDeviceObj device = new BritezaDeviceObj();
                // Every cast assumes a MultimeterDevice. Any other device type throws into the
                // catch, which returns a package without that device.
                device.serial = (updatedDevice as MultimeterDevice).SerialNumber;
                device.description = (updatedDevice as MultimeterDevice).DeviceDescription;
                device.name = (updatedDevice as MultimeterDevice).Name;
                device.devicetype = (updatedDevice as MultimeterDevice).BritezaDeviceType.ToString();

                foreach (ISensor sensor in (updatedDevice as MultimeterDevice).Sensors)
                {
                    DeviceSensor s = new DeviceSensor();
                    s.deviceSerial = device.serial;
                    s.sensorChannelNumber = sensor.ChannelNumber;
                    s.sensorType = sensor.Type.ToString();
                    s.sensorSerial = (sensor as MultimeterSensor).SerialNumber;

                    s.Polarisation = (int)(sensor as MultimeterSensor).Polarisation;
                    s.PreAmp = (sensor as MultimeterSensor).PreAmp;
                    s.SensorSize = (sensor as MultimeterSensor).SensorSize;
                    s.SensorFitting = (sensor as MultimeterSensor).SensorFitting;
                    s.AnalogOut = (sensor as MultimeterSensor).AnalogOut;
                    s.Offset = (sensor as MultimeterSensor).Offset;

                    s.channeltype = (sensor as MultimeterSensor).ChannelType;
                    s.UseTemperatureCompensation = (sensor as MultimeterSensor).UseTemperatureCompensation;

                    // Each EEPROM block is copied only when present, so the contract leaves these
                    // fields at their defaults for sensors without one.
                    if ((sensor as MultimeterSensor).Eeprom != null) {
                        s.Eeprom = (sensor as MultimeterSensor).Eeprom.Eeprom;
                        Log.Info("MakeAddedDevicePackage Eeprom Electrochemical set");
                    }

                    if ((sensor as MultimeterSensor).EepromOptical != null) {
                        s.EepromOptical = (sensor as MultimeterSensor).EepromOptical.EepromOptical;
                        Log.Info("MakeAddedDevicePackage Eeprom Optical set");
                    }

                    s.IsActive = (sensor as MultimeterSensor).IsActive;

                    SensorType sensorType = sensor.Type;
                    // Here the settings array is driven by SensorType.STOX, while the other
                    // builders key it on a Multi device sensor of type O2. The layout is [channel,
                    // on seconds, off seconds, active as 1 or 0]; for example, channel 4 on for 30
                    // s, off for 60 s and active gives {4, 30, 60, 1}.
                    if (sensorType == SensorType.STOX) {
                        s.StoxSettings = new int[4];
                        s.StoxSettings[0] = sensor.ChannelNumber;
                        s.StoxSettings[1] = (sensor as MultimeterSensor).Stox.OnTimeSeconds;
                        s.StoxSettings[2] = (sensor as MultimeterSensor).Stox.OffTimeSeconds;
                        int isActive = (sensor as MultimeterSensor).Stox.IsActive ? 1 : 0;
                        s.StoxSettings[3] = isActive;

                        Log.Info($"MakeAddedDevicePackage Stox: {s.StoxSettings[0]} {s.StoxSettings[1]} {s.StoxSettings[2]} {s.StoxSettings[3]}");
                    }

                    s.Name = sensor.Name;
                    device.sensors.Add(s);
                }

                package.Devices.Add(device);
            }
            catch (Exception ex)
            {
                Log.Error($"MakeAddedDeviceContract() {ex.ToString()}");
            }

            // Returned even when the catch fired, so a partially filled package can be sent to
            // clients.
            return package;
        }

        /// <summary>
        /// Builds a DeviceSettingsChanged contract covering every known device, not only the first
        /// argument, which is never read. Channel tells clients which channel the change concerns.
        /// </summary>
        private DeviceContract MakeUpdatedDeviceContract(ICOMDevice notusedupdatedDevice , int channel)
        {
            Log.Debug("MakeUpdatedDeviceContract() called");
            DeviceContract package = new DeviceContract();
            package.Channel = channel;
            
            try {
                package.Devices = new List<BritezaDeviceObj>();
                package.deviceEvent = DeviceEvent.DeviceSettingsChanged;

                // This iterates _deviceManager.Devices, while the lookups elsewhere use
                // GetDevices(). Inactive devices are included here, unlike in MakeDeviceContract.
                foreach (ICOMDevice updatedDevice in _deviceManager.Devices) {
                    BritezaDeviceObj device = new BritezaDeviceObj();
                    device.serial = (updatedDevice as MultimeterDevice).SerialNumber;
                    device.description = (updatedDevice as MultimeterDevice).DeviceDescription;
                    device.name = (updatedDevice as MultimeterDevice).Name;
                    device.devicetype = (updatedDevice as MultimeterDevice).BritezaDeviceType.ToString();
                    // Only the settings and full-list contracts carry BriteZaDeviceInfo; the
                    // added-device contract does not set it.
                    device.BriteZaDeviceInfo = (updatedDevice as MultimeterDevice).BriteZaDeviceInfo;

                    foreach (ISensor sensor in (updatedDevice as MultimeterDevice).Sensors) {
                        DeviceSensor s = new DeviceSensor();
                        s.deviceSerial = device.serial;
                        s.sensorChannelNumber = sensor.ChannelNumber;
                        s.sensorType = sensor.Type.ToString();
                        s.sensorSerial = (sensor as MultimeterSensor).SerialNumber;

                        s.Polarisation = (int)(sensor as MultimeterSensor).Polarisation;
                        s.PreAmp = (sensor as MultimeterSensor).PreAmp;
                        s.SensorSize = (sensor as MultimeterSensor).SensorSize;
                        s.SensorFitting = (sensor as MultimeterSensor).SensorFitting;
                        s.AnalogOut = (sensor as MultimeterSensor).AnalogOut;
                        s.Unit = (sensor as MultimeterSensor).Unit.ToString();
                        s.AnalogOutCalibrated = (sensor as MultimeterSensor).AnalogOutCalibrated;
                        s.AnalogOutOffset = (sensor as MultimeterSensor).AnalogOutOffset;
                        s.AnalogOutSlope = (sensor as MultimeterSensor).AnalogOutSlope;
                        s.AnalogOutPressureCal = (sensor as MultimeterSensor).AnalogOutPressureCal;           
                        s.AnalogOutTemperatureCal = (sensor as MultimeterSensor).AnalogOutTemperatureCal;
                        s.Offset = (sensor as MultimeterSensor).Offset;

                        s.channeltype = (sensor as MultimeterSensor).ChannelType;
                        s.ANumber = (sensor as MultimeterSensor).ANumber;
                        s.ANumberFactory = (sensor as MultimeterSensor).ANumberFactory;
                        s.UseTemperatureCompensation = (sensor as MultimeterSensor).UseTemperatureCompensation;
                        s.UseTemperatureCompensationSolubility = (sensor as MultimeterSensor).UseTemperatureCompensationSolubility;

                        s.IsCalibrated = (sensor as MultimeterSensor).IsCalibrated;
                        s.Interference_k1 = (sensor as MultimeterSensor).InterferenceK1;
                        s.Interference_c1 = (sensor as MultimeterSensor).InterferenceC1;
                        s.Interference_k2 = (sensor as MultimeterSensor).InterferenceK2;
                        s.Interference_c2 = (sensor as MultimeterSensor).InterferenceC2;
                        s.Interference_cbg = (sensor as MultimeterSensor).InterferenceCBG;

                        if ((sensor as MultimeterSensor).Eeprom!=null) {
                            s.Eeprom = (sensor as MultimeterSensor).Eeprom.Eeprom;
                            Log.Debug("MakeUpdateDevicePackage Eeprom Electrochemical set");
                        }

                        if ((sensor as MultimeterSensor).EepromOptical != null) {
                            s.EepromOptical = (sensor as MultimeterSensor).EepromOptical.EepromOptical;
                            Log.Debug("MakeUpdateDevicePackage Eeprom Optical set");
                        }

                        // In this builder only the temperature and analog-in branches set
                        // commonBriteZaType. An optode sensor gets OptodeType but keeps whatever
                        // default commonBriteZaType the contract type has.
                        if ((sensor as MultimeterSensor).commonSensorType == BriteZaCommonSettingSensorType.optode)
                        {
                            s.OptodeType = (sensor as MultimeterSensor).OptodeType.ToString();
                        }
                        if ((sensor as MultimeterSensor).commonSensorType == BriteZaCommonSettingSensorType.temperature)
                        {
                            s.TemperatureType = (sensor as MultimeterSensor).TemperatureType.ToString();
                            s.commonBriteZaType = BriteZaCommonSettingSensorType.temperature.ToString();
                            // The string test and the enum test below both check TP_Sensor. For
                            // that type, IsCalibrated is forced false, RawUnit becomes "NA" and
                            // AnalogOutCalibrated false; for any other temperature type,
                            // IsCalibrated is forced true.
                            if (s.TemperatureType == "TP_Sensor")
                            {
                                s.IsCalibrated = false;
                                s.RawUnit = SensorUnit.NA.ToString(); // no calibration, received denominator change
                            }
                            else
                            {
                                s.IsCalibrated = true;
                            }
                            
                            if ((sensor as MultimeterSensor).TemperatureType == BriteZaTemperatureSensorTypes.TP_Sensor)
                            {
                                s.AnalogOutCalibrated = false;
                            }
                        }

                        // These are independent ifs, not an else chain. For example, an optode
                        // sensor on channel 8 first gets OptodeType and is then relabelled
                        // analogin with sensorType "None". Channels 8 and 9 are always reported as
                        // analog-in here.
                        if (sensor.ChannelNumber == 8 || sensor.ChannelNumber == 9 || (sensor as MultimeterSensor).commonSensorType == BriteZaCommonSettingSensorType.analogin ) {
                            s.commonBriteZaType = BriteZaCommonSettingSensorType.analogin.ToString();
                            s.AnalogInChannelSettings = (sensor as MultimeterSensor).AnalogInChannelSettings;
                            s.sensorType = SensorType.None.ToString();
                        }
                        s.IsActive = (sensor as MultimeterSensor).IsActive;

                        SensorType sensorType = sensor.Type;
                        // This settings array is sent for a sensor whose device-side type is Multi
                        // and whose Type is O2. The slot layout is the same as in
                        // MakeAddedDeviceContract.
                        if ((sensor as MultimeterSensor).DeviceBriteZaSensorType == BriteZaSensorType.Multi && (sensor as MultimeterSensor).Type == SensorType.O2) {
                            s.StoxSettings = new int[4];
                            s.StoxSettings[0] = sensor.ChannelNumber;
                            s.StoxSettings[1] = (sensor as MultimeterSensor).Stox.OnTimeSeconds;
                            s.StoxSettings[2] = (sensor as MultimeterSensor).Stox.OffTimeSeconds;
                            int isActive = (sensor as MultimeterSensor).Stox.IsActive ? 1 : 0;
                            s.StoxSettings[3] = isActive;

                            Log.Debug($"MakeUpdateDevicePackage Stox: {s.StoxSettings[0]} {s.StoxSettings[1]} {s.StoxSettings[2]} {s.StoxSettings[3]}");
                        }

                        s.Name = sensor.Name;

                        // This compares against the enum name as text, because analogin.ToString()
                        // produces "analogin"; renaming that enum member would change the result.
                        // Inactive non-analog sensors keep their identity fields but report unit
                        // NA, type None and neutral analog-out values: offset 0.0 and slope 1.0.
                        if (!s.IsActive && s.commonBriteZaType != "analogin") {
                            s.Unit = SensorUnit.NA.ToString();  
                            s.sensorType = SensorType.None.ToString();
                            s.AnalogOutCalibrated = false;
                            s.AnalogOutOffset = 0.0;
                            s.AnalogOutSlope = 1.0;
                            Log.Debug("MakeUpdateDevicePackage Sensor isActive = false");
                        }

                        device.sensors.Add(s);
                    }                 
                    package.Devices.Add(device);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"MakeUpdatedDeviceContract() {ex.ToString()}");
            }
            return package;
        }

        /// <summary>
        /// Builds the full device-list contract sent on Connect and returned by GetDevices,
        /// GetDevice and V1_GetDevices. Each sensor is classified by its common type, and only
        /// devices whose IsActive is true are included.
        /// </summary>
        private DeviceContract MakeDeviceContract()
        {
            Log.Debug("MakeDeviceContract() called");
            DeviceContract package = new DeviceContract();

            try {
                // These checks only log. Execution continues, and any exception from the calls
                // below is logged by the outer catch and an empty package is returned.
                if (_deviceManager == null) {
                    Log.Error("MakeDeviceContract() - DeviceManager is null!");
                } else if (_deviceManager.Devices == null) {
                    Log.Error("MakeDeviceContract() - DeviceManager.Devices is null!");
                }
                // An empty device list triggers discovery as a side effect of building the
                // contract. The contract returned by this call still lists only what is known now.
                if(_deviceManager.Devices.Count() == 0) {
                    _deviceManager.StartDiscovery();
                }

                var devicesList = _deviceManager.Devices;
                package.Devices = new List<BritezaDeviceObj>();
                // Devices are read from the same _deviceManager.Devices enumeration used for the
                // count check.
                foreach (ICOMDevice updatedDevice in devicesList) {
                    BritezaDeviceObj device = new BritezaDeviceObj();
                    device.serial = (updatedDevice as MultimeterDevice).SerialNumber;
                    device.description = (updatedDevice as MultimeterDevice).DeviceDescription;
                    device.name = (updatedDevice as MultimeterDevice).Name;
                    device.devicetype = (updatedDevice as MultimeterDevice).BritezaDeviceType.ToString();
                    device.BriteZaDeviceInfo = (updatedDevice as MultimeterDevice).BriteZaDeviceInfo;

                    foreach (ISensor sensor in (updatedDevice as MultimeterDevice).Sensors) {
                        DeviceSensor s = new DeviceSensor();
                        s.deviceSerial = device.serial;
                        s.sensorChannelNumber = sensor.ChannelNumber;
                        s.sensorType = sensor.Type.ToString();
                        s.sensorSerial = ((MultimeterSensor)sensor).SerialNumber;

                        s.Polarisation = (int)(sensor as MultimeterSensor).Polarisation;
                        s.PreAmp = (sensor as MultimeterSensor).PreAmp;
                        s.SensorSize = (sensor as MultimeterSensor).SensorSize;
                        s.SensorFitting = (sensor as MultimeterSensor).SensorFitting;
                        s.Unit = sensor.Unit.ToString();
                        s.AnalogOut = (sensor as MultimeterSensor).AnalogOut;
                        s.AnalogOutCalibrated = (sensor as MultimeterSensor).AnalogOutCalibrated;
                        s.AnalogOutOffset = (sensor as MultimeterSensor).AnalogOutOffset;
                        s.AnalogOutSlope = (sensor as MultimeterSensor).AnalogOutSlope;
                        s.AnalogOutPressureCal = (sensor as MultimeterSensor).AnalogOutPressureCal;
                        s.AnalogOutTemperatureCal = (sensor as MultimeterSensor).AnalogOutTemperatureCal;
                        s.Offset = (sensor as MultimeterSensor).Offset;

                        s.channeltype = (sensor as MultimeterSensor).ChannelType;
                        s.ANumber = (sensor as MultimeterSensor).ANumber;
                        s.ANumberFactory = (sensor as MultimeterSensor).ANumberFactory;

                        s.IsCalibrated = (sensor as MultimeterSensor).IsCalibrated;
                        s.Interference_k1 = (sensor as MultimeterSensor).InterferenceK1;
                        s.Interference_c1 = (sensor as MultimeterSensor).InterferenceC1;
                        s.Interference_k2 = (sensor as MultimeterSensor).InterferenceK2;
                        s.Interference_c2 = (sensor as MultimeterSensor).InterferenceC2;
                        s.Interference_cbg = (sensor as MultimeterSensor).InterferenceCBG;

                        s.UseTemperatureCompensation = (sensor as MultimeterSensor).UseTemperatureCompensation;
                        s.UseTemperatureCompensationSolubility = (sensor as MultimeterSensor).UseTemperatureCompensationSolubility;

                        // This is an else-if chain, so the common type wins over the channel
                        // number. For example, a temperature sensor on channel 9 stays
                        // "temperature", and only sensors not matched above fall into the
                        // analog-in test.
                        if ((sensor as MultimeterSensor).commonSensorType == BriteZaCommonSettingSensorType.optode)
                        {
                            s.commonBriteZaType = BriteZaCommonSettingSensorType.optode.ToString();
                            if ((sensor as MultimeterSensor).EepromOptical != null)
                            {
                                s.EepromOptical = (sensor as MultimeterSensor).EepromOptical.EepromOptical;
                            }
                            s.OptodeType = (sensor as MultimeterSensor).OptodeType.ToString();
                        }
                        else if ((sensor as MultimeterSensor).commonSensorType == BriteZaCommonSettingSensorType.electrochemical)
                        {
                            s.commonBriteZaType = BriteZaCommonSettingSensorType.electrochemical.ToString();
                            if ((sensor as MultimeterSensor).Eeprom != null)
                            {
                                s.Eeprom = (sensor as MultimeterSensor).Eeprom.Eeprom;
                            }
                        }
                        else if ((sensor as MultimeterSensor).commonSensorType == BriteZaCommonSettingSensorType.temperature)
                        {
                            s.commonBriteZaType = BriteZaCommonSettingSensorType.temperature.ToString();
                            s.TemperatureType = (sensor as MultimeterSensor).TemperatureType.ToString();
                            // For TP_Sensor, the analog-out calibration flag is reported as off
                            // whatever the sensor holds.
                            if ((sensor as MultimeterSensor).TemperatureType == BriteZaTemperatureSensorTypes.TP_Sensor)
                            {
                                s.AnalogOutCalibrated = false;
                            }
                            // This writes back to the live sensor. Building a contract for an
                            // inactive temperature sensor sets its TemperatureType to None.
                            if ((sensor as MultimeterSensor).IsActive == false)
                            {
                                (sensor as MultimeterSensor).TemperatureType = BriteZaTemperatureSensorTypes.None;
                                s.TemperatureType = BriteZaTemperatureSensorTypes.None.ToString();
                            }
                            
                            // This runs after an inactive sensor has been reset to None, so only
                            // active TP_Sensor sensors get IsCalibrated forced false. All others
                            // keep the sensor's own IsCalibrated.
                            if (s.TemperatureType == "TP_Sensor")
                            {
                                s.IsCalibrated = false;
                            } 
                        }
                        else if (sensor.ChannelNumber == 8 || sensor.ChannelNumber == 9 || (sensor as MultimeterSensor).commonSensorType == BriteZaCommonSettingSensorType.analogin)
                        {
                            // Analog-in sensors report sensorType "None" and carry their
                            // AnalogInChannelSettings object instead of sensor-specific fields.
                            s.commonBriteZaType = BriteZaCommonSettingSensorType.analogin.ToString();
                            s.AnalogInChannelSettings = (sensor as MultimeterSensor).AnalogInChannelSettings;
                            s.sensorType = SensorType.None.ToString();
                        }
                        else
                        {
                            // The fallback copies the enum name as text, for example for common
                            // types not tested above.
                            s.commonBriteZaType = ((sensor as MultimeterSensor).commonSensorType).ToString();
                        }

                        s.IsActive = (sensor as MultimeterSensor).IsActive;

                        SensorType sensorType = sensor.Type;

                        // if a sensor has a StoX module we send the zero values
                        if ((sensor as MultimeterSensor).DeviceBriteZaSensorType == BriteZaSensorType.Multi && (sensor as MultimeterSensor).Type == SensorType.O2) {
                            // The slot layout is [channel, on seconds, off seconds, active as 1 or
                            // 0].
                            s.StoxSettings = new int[4];
                            s.StoxSettings[0] = sensor.ChannelNumber;
                            s.StoxSettings[1] = (sensor as MultimeterSensor).Stox.OnTimeSeconds;
                            s.StoxSettings[2] = (sensor as MultimeterSensor).Stox.OffTimeSeconds;
                            int isActive = (sensor as MultimeterSensor).Stox.IsActive ? 1 : 0;
                            s.StoxSettings[3] = isActive;
                        }
                        // handle StoX parsing differently from firmware service
                        // since we always have sensor.channelNumber 4 for Stox sensortype
                        // we want to send a parent to the LIMS client. For now, we always send parentChannel 1.
                        if (sensorType == SensorType.STOX && (sensor as MultimeterSensor).DeviceBriteZaSensorType == BriteZaSensorType.O2_Microsensor)
                        {
                            // Forcing IsActive true here happens before the inactive reset below,
                            // so these sensors always keep their real unit, type and analog-out
                            // values in the contract.
                            s.StoxParentChannel = 1;
                            s.IsActive = true;

                        }

                        // The same neutral values as in MakeUpdatedDeviceContract are used: unit
                        // NA, type None, analog-out calibration off, offset 0.0, slope 1.0.
                        // Analog-in sensors are exempt so that their settings survive.
                        if (!s.IsActive && s.commonBriteZaType != "analogin") {
                            s.Unit = SensorUnit.NA.ToString();
                            s.sensorType = SensorType.None.ToString();
                            s.AnalogOutCalibrated = false;
                            s.AnalogOutOffset = 0.0;
                            s.AnalogOutSlope = 1.0;
                            Log.Debug("MakeDeviceContract Sensor isActive = false");
                        }
                        s.Name = sensor.Name;

                        device.sensors.Add(s);
                    }
                    // An inactive device's sensors are still built, and discovery and write-back
                    // still run for them, but the device is left out of the list.
                    if (((MultimeterDevice)updatedDevice).IsActive)
                    {
                        package.Devices.Add(device);
                    }    
                }
            }
            catch (Exception e)
            {
                Log.Error($"MakeDeviceContract() {e.ToString()}");
            }
            
            return package;
        }

        /// <summary>
        /// Applies a whole channel configuration in one call. Each value is compared with the
        /// cached sensor, only the differing ones are sent to the device manager and mirrored into
        /// the cache, and then a single settings broadcast follows.
        /// </summary>
        public void SetBriteZaConfiguration(string deviceSerial, string sensorSerial, int channel, bool stox, int stoxZeroOn, int stoxZeroOff, int polarisation, int preamp, bool analogOut, bool tempCompensation, float aNumber, int offset, bool analogOutCalibrated, double analogOutOffset, double analogOutSlope, bool analogOutTemperatureCal, bool analogOutPressureCal, bool tempCompensationSolubility)
        {
            // A null result means the device manager could not resolve the target, and the call
            // ends with no change and no broadcast.
            ICOMDevice device = _deviceManager.GetICOMDevice(deviceSerial, sensorSerial, channel);
            if (device == null)
                return;
            // First throws InvalidOperationException when no sensor on the device uses this
            // channel. That exception propagates to the caller as a service fault.
            MultimeterSensor s = (MultimeterSensor)(device as MultimeterDevice).Sensors.First(sensor => (sensor as MultimeterSensor).ChannelNumber == channel);
            // get the proper channel if we have a stox
            int chan = s.ChannelNumber;

            // The three settings are sent together if any one of them differs. Then all three
            // cached values are overwritten from the arguments.
            if (s.Stox.IsActive != stox || s.Stox.OnTimeSeconds != stoxZeroOn || s.Stox.OffTimeSeconds != stoxZeroOff)
            {
                device = _deviceManager.SetStox(deviceSerial, sensorSerial, channel, stoxZeroOn, stoxZeroOff, stox);
                // The settings are read, changed and assigned back. This write-back keeps the
                // change on the sensor whether the Stox property hands out a copy or a shared
                // object.
                var settings = s.Stox;
                settings.IsActive = stox;
                settings.OnTimeSeconds = stoxZeroOn;
                settings.OffTimeSeconds = stoxZeroOff;
                s.Stox = settings;
            }
            if (s.Polarisation != polarisation)
            {
                device = _deviceManager.SetPolarisation(deviceSerial, sensorSerial, channel, polarisation);
                s.Polarisation = polarisation;
            }
            if (s.PreAmp != preamp)
            {
                device = _deviceManager.SetPreAmp(deviceSerial, sensorSerial, channel, preamp);
                s.PreAmp = preamp;
            }
            if (s.AnalogOut != analogOut)
            {
                device = _deviceManager.SetAnalogOut(deviceSerial, sensorSerial, channel, analogOut);
                s.AnalogOut = analogOut;
            }
            // For TP_Sensor sensors, a change of the calibrated flag is neither sent nor cached,
            // so it reappears as differing on every later call.
            if (s.AnalogOutCalibrated != analogOutCalibrated && s.TemperatureType != BriteZaTemperatureSensorTypes.TP_Sensor)
            {
                device = _deviceManager.SetAnalogOutCalibrated(deviceSerial, sensorSerial, channel, analogOutCalibrated ,analogOutOffset, analogOutSlope);
                s.AnalogOutCalibrated = analogOutCalibrated;
                // if calibration turned on and we have analog out turned on, we need to set analog out again for some reason
                if(s.AnalogOut && !s.AnalogOutCalibrated)
                {
                    // This runs when analog out is on and calibration has just been turned off. It
                    // re-sends the analog-out flag after the calibration write.
                    device = _deviceManager.SetAnalogOut(deviceSerial, sensorSerial, channel, analogOut);
                }
                
            }
            // Offset and slope changes each resend calibrated, offset and slope together. For
            // example, changing both offset from 0.0 to 0.5 and slope from 1.0 to 2.0 produces two
            // identical SetAnalogOutCalibrated calls.
            if(s.AnalogOutOffset != analogOutOffset)
            {
                // when we send analog out offset on temp sensor with p_Sensor, it fails
                // doesn't work, just create bad interaction
                // .. unless it's the first time, at this point we dont know
                if (!(s.commonSensorType == BriteZaCommonSettingSensorType.temperature && s.TemperatureType == BriteZaTemperatureSensorTypes.TP_Sensor))
                {
                    // This is skipped for TP_Sensor temperature sensors, so their cached offset
                    // keeps its old value and stays different from the argument.
                    device = _deviceManager.SetAnalogOutCalibrated(deviceSerial, sensorSerial, channel, analogOutCalibrated, analogOutOffset, analogOutSlope);
                    s.AnalogOutOffset = analogOutOffset;
                }
            }
            if (s.AnalogOutSlope != analogOutSlope)
            {
                if (!(s.commonSensorType == BriteZaCommonSettingSensorType.temperature && s.TemperatureType == BriteZaTemperatureSensorTypes.TP_Sensor))
                {
                    device = _deviceManager.SetAnalogOutCalibrated(deviceSerial, sensorSerial, channel, analogOutCalibrated, analogOutOffset, analogOutSlope);
                    s.AnalogOutSlope = analogOutSlope;
                }

            }
            if(s.AnalogOutPressureCal != analogOutPressureCal)
            {
                device = _deviceManager.SetAnalogOutPressure(deviceSerial, sensorSerial, channel, analogOutPressureCal);
                s.AnalogOutPressureCal = analogOutPressureCal;
            }
            if(s.AnalogOutTemperatureCal != analogOutTemperatureCal)
            {
                device = _deviceManager.SetAnalogOutTemperature(deviceSerial, sensorSerial, channel, analogOutTemperatureCal);
                s.AnalogOutTemperatureCal = analogOutTemperatureCal;
            }
            if (s.UseTemperatureCompensation != tempCompensation)
            {
                device = _deviceManager.SetTemperatureCompensation(deviceSerial, sensorSerial, channel, tempCompensation);
                s.UseTemperatureCompensation = tempCompensation;
            }
            if (s.UseTemperatureCompensationSolubility != tempCompensationSolubility)
            {
                device = _deviceManager.SetTemperatureCompensationSolubility(deviceSerial, sensorSerial, channel, tempCompensationSolubility);
                s.UseTemperatureCompensationSolubility = tempCompensationSolubility;
            }

            // ANumber is a float, so this is an exact comparison. A value that only differs in its
            // last bits still counts as a change and is sent.
            if (s.ANumber != aNumber)
            {
                device = _deviceManager.SetANumber(deviceSerial, sensorSerial, channel, aNumber);
                s.ANumber = aNumber;
            }
            if (s.Offset != offset)
            {
                device = _deviceManager.SetOffset(deviceSerial, sensorSerial, channel, offset);
                s.Offset = offset;
            }
            // The last returned device is passed on, but MakeUpdatedDeviceContract builds from all
            // devices. The broadcast happens even when no setting differed.
            updateDevice(device, chan);
        }

        /// <summary>
        /// Created lazily by startStreaming and discarded by stopStreaming and Shutdown.
        /// Timer_Elapsed re-enables it only while it is still non-null.
        /// </summary>
        System.Timers.Timer timer;
        /// <summary>
        /// Scaled by 900 rather than 1000 when the timer is built, so the default 1 gives 900 ms.
        /// That delay is counted from the end of one tick's fan-out to the next tick.
        /// </summary>
        private int streamIntervalSeconds = 1;
        private List<string> values = new List<string>();

        /// <summary>
        /// Creates the one-shot timer on first use and otherwise restarts the existing one. It is
        /// called from Connect whenever any channel is registered.
        /// </summary>
        private void startStreaming() {
            if (timer == null) {
                // If we take longer than streamIntervalSeconds
                // we might get more overlapping Timer_Elapsed-calls....
                // basically the scope executing must complete
                // before we start a new call
                timer = new System.Timers.Timer(streamIntervalSeconds * 900);
                // With AutoReset off, the timer fires once per Start. Timer_Elapsed re-arms it
                // only after its fan-out is done, so ticks never overlap.
                timer.AutoReset = false;
                timer.Elapsed += this.Timer_Elapsed;
                timer.Enabled = true;
                timer.Start();
                Log.Debug("StartStreaming() (Restarted)");
            } else {
                // Start on an existing timer that is waiting or already enabled leaves it enabled,
                // so repeated Connect calls are harmless.
                timer.Start();
                Log.Debug($"StartStreaming() - start timer (enabled? {timer.Enabled.ToString()})");
            }
        }

        /// <summary>
        /// Disposes the timer and drops the reference. A tick already running then sees null at its
        /// end and does not re-arm.
        /// </summary>
        private void stopStreaming() {
            if (timer != null) {
                timer.Enabled = false;
                timer.Close();
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// Lets a client check that the service answers, without touching devices or the callback
        /// list.
        /// </summary>
        public bool Ping()
        {
            return true;    
        }

        /// <summary>
        /// One stream tick. It purges non-open channels, builds a measurements payload once under
        /// the lock, sends it to a snapshot of the channels in parallel, drops those whose send
        /// failed, and re-arms the timer.
        /// </summary>
        protected void Timer_Elapsed(object sender, ElapsedEventArgs e) {

            ConcurrentBag<IBriteZaDuplexCallback> dead;

            // Disable until distribution completes
            timer.Enabled = false;

            // Build the payload once per tick, under the same lock that
            // protects the channel list, and fan the same payload out to all clients.
            List<BritezaDeviceObj> package = null;
            // The snapshot lets the sends run outside the lock, so Connect, Disconnect and fault
            // handlers are not blocked for the duration of the network calls.
            List<IBriteZaDuplexCallback> snapshot;

            lock (_sycnRoot)
            {
                // Purge non-open callback channels before fan-out.
                for (int i = _callbackChannels.Count - 1; i >= 0; i--)
                {
                    var state = ((ICommunicationObject)_callbackChannels[i]).State;
                    // Anything not Opened is dropped here, including Created or Opening, which is
                    // stricter than the purge in Connect.
                    if (state != CommunicationState.Opened)
                    {
                        Log.Info($"Detected Non-Open Callback Channel: " +
                            $"{_callbackChannels[i].GetHashCode()} (State: {state})");
                        _callbackChannels.RemoveAt(i);
                    }
                }

                // The payload is built only when someone will receive it. With no channels,
                // package stays null and the tick just re-arms.
                if (_callbackChannels.Count > 0)
                {
                    package = CreateMeasurementsPackage();
                }

                // Snapshot for fan-out, so the list can be mutated freely below.
                snapshot = new List<IBriteZaDuplexCallback>(_callbackChannels);
            }

            // A null package, for example when GetDevices threw inside CreateMeasurementsPackage,
            // skips sending for this tick.
            if (package != null && snapshot.Count > 0)
            {
                dead = new ConcurrentBag<IBriteZaDuplexCallback>();

                // Concurrent fan-out: ONE dead/faulted client must not
                // block the others.
                var tasks = new List<Task>(snapshot.Count);
                foreach (var channel in snapshot)
                {
                    var captured = channel;
                    // Each client gets its own task, and its exception is caught inside it. A
                    // failed client is collected in the concurrent bag instead of aborting the
                    // others.
                    tasks.Add(Task.Run(() =>
                    {
                        try
                        {
                            captured.SendStream(package);
                        }
                        catch (Exception exep)
                        {
                            Log.Error("Service threw exception while communicating on " +
                                $"Callback Channel: {captured.GetHashCode()}");
                            Log.Error($"100: Exception Type: {exep.GetType()} " +
                                $"Description: {exep.Message}");
                            dead.Add(captured);
                        }
                    }));
                }

                try
                {
                    // This blocks the timer thread until every send ends. The next tick waits for
                    // the slowest client, so a hung SendStream delays the stream for everyone.
                    Task.WaitAll(tasks.ToArray());
                }
                catch
                {
                    // Individual task failures already logged inside Task.Run.
                }

                // Removing dead channels here does not stop the timer. Later ticks find the list
                // empty, skip the payload and keep re-arming until stopStreaming runs.
                if (dead.Count > 0)
                {
                    lock (_sycnRoot)
                    {
                        // Remove tolerates channels already removed by a
                        // concurrent BriteZaDuplexService_Faulted callback.
                        foreach (var d in dead)
                            _callbackChannels.Remove(d);
                    }
                }
            }

            // Enable again
            if (timer != null) {
                // The null check covers stopStreaming or Shutdown having run during the fan-out;
                // in that case the stream simply ends.
                timer.Enabled = true;
                timer.Start();
            }
        }

        /// <summary>
        /// Builds the per-tick measurement list. Each sensor carries its latest value, recent
        /// samples, buffer, unit and identity. Returns null if GetDevices throws, and otherwise the
        /// list built so far, even after a later exception.
        /// </summary>
        private List<BritezaDeviceObj> CreateMeasurementsPackage()  {
            List<BritezaDeviceObj> package = null;

            try {
                IEnumerable<ICOMDevice> devices = _deviceManager.GetDevices();
                // A null device list is only logged. The foreach then throws into the catch, and
                // an empty, non-null list is returned and streamed.
                if (devices == null) {
                    Log.Warn("CreateMeasurementsPackage() devices is null!");
                }

                package = new List<BritezaDeviceObj>();
                foreach (ICOMDevice device in devices) {
                    // This is an exact type test, so subclasses of MultimeterDevice are left out
                    // of the stream, unlike the as-casts used in the other builders.
                    if (device.GetType() == typeof(MultimeterDevice)) {
                        MultimeterDevice d = device as MultimeterDevice;

                        BritezaDeviceObj newdevice = new BritezaDeviceObj();
                        newdevice.serial = d.SerialNumber;
                        // Here description takes Name and name takes DeviceDescription, the
                        // reverse of the device-list contracts.
                        newdevice.description = d.Name;
                        newdevice.name = d.DeviceDescription;
                        newdevice.devicetype = d.DeviceType.ToString();

                        foreach (ISensor sensor in d.Sensors) {
                            DeviceSensor s = new DeviceSensor();
                            s.sensorType = sensor.Type.ToString();
                            // In this payload sensorSerial carries the sensor Id as text, not the
                            // SerialNumber used by the device-list contracts.
                            s.sensorSerial = sensor.Id.ToString();
                            s.Id = (int)sensor.Id;
                            // The value arguments are 2 and 1 here, and the sample arguments are 2
                            // and 2; other members read latest values with 0 and 1.
                            s.LatestValue = sensor.GetLastValue(2d, 1d);
                            s.SampleValues = (sensor as MultimeterSensor).GetLastSampleValues(2d, 2d);
                            s.Buffer = (sensor as MultimeterSensor).GetBuffer();
                            s.Unit = sensor.Unit.ToString();
                            s.sensorChannelNumber = sensor.ChannelNumber;
                            s.Name = sensor.Name;
                            s.Limit = sensor.Limit;
                            s.Number = (int)sensor.Number;
                            s.RawUnit = sensor.RawUnit.ToString();
                            s.PreAmp = sensor.PreAmp;
                            s.deviceSerial = newdevice.serial;

                            // For STOX sensors, LatestValue is replaced with GetLastValueStoxZero,
                            // after the generic read above has already run.
                            if ((sensor as MultimeterSensor).Type == SensorType.STOX) {
                                s.LatestValue = (sensor as MultimeterSensor).GetLastValueStoxZero();
                            }

                            if ((sensor as MultimeterSensor).Type == SensorType.Temperature && (sensor as MultimeterSensor).commonSensorType == BriteZaCommonSettingSensorType.temperature)
                            {
                                s.TemperatureType = (sensor as MultimeterSensor).TemperatureType.ToString();
                                s.commonBriteZaType = BriteZaCommonSettingSensorType.temperature.ToString();
                                // For example, a TP_Sensor reports IsCalibrated false and RawUnit
                                // "NA", while any other temperature type reports IsCalibrated true
                                // and RawUnit "Temperature". This overrides the RawUnit set
                                // earlier from the sensor.
                                if (s.TemperatureType == "TP_Sensor")
                                {
                                    s.IsCalibrated = false;
                                    s.RawUnit = SensorUnit.NA.ToString(); // no calibration, received denominator change  
                                }
                                else
                                {
                                    s.IsCalibrated = true;
                                    s.RawUnit = SensorUnit.Temperature.ToString();

                                }
                                
                                if ((sensor as MultimeterSensor).TemperatureType == BriteZaTemperatureSensorTypes.TP_Sensor)
                                {
                                    s.AnalogOutCalibrated = false;
                                }

                            }
                            // Only optode sensors carry a status value in the stream.
                            if ((sensor as MultimeterSensor).commonSensorType == BriteZaCommonSettingSensorType.optode)
                            {
                                s.OptodeStatus = (sensor as MultimeterSensor).GetLastValueOptodeStatus();
                            }
                            s.IsActive = (sensor as MultimeterSensor).IsActive;
                            newdevice.sensors.Add(s);
                        }
                        package.Add(newdevice);
                    }
                }
            } catch (Exception e) {
                Log.Error($"WCF Service ex: CreateMeasurementsPackage: {e.ToString()}");
            }
            // The caller treats null as nothing to send this tick.
            return package;
        }

        /// <summary>
        /// Stops the stream and shuts down the device manager. Callback channels stay in the list,
        /// and a tick already running will not re-arm because it finds the timer null.
        /// </summary>
        public void Shutdown() {
            if (timer != null) {
                timer.Stop();
                timer.Enabled = false;
                timer = null;
            }
            _deviceManager.Shutdown();
        }

        /// <summary>
        /// Removes the calling session's callback channel and stops the stream if that leaves none.
        /// </summary>
        public void Disconnect() {
            //Callback channel for unsubscribing client
            IBriteZaDuplexCallback cb = OperationContext.Current.GetCallbackChannel<IBriteZaDuplexCallback>();
            eventLog1.WriteEntry("WCF service Disconnect");
            Log.Info($"Call to remove Callback Channel: {cb.GetHashCode()}");
            try {
                lock (_sycnRoot) {
                    // Remove returns false when the channel was already purged, for example after
                    // it faulted, and then nothing is logged.
                    if (_callbackChannels.Remove(cb)) {
                        Log.Info($"Removed Callback Channel: {cb.GetHashCode()}");
                    }
                }

                // if _callbackChannels is null or 0 length, we stop streaming
                if (_callbackChannels == null || _callbackChannels.Count < 1) {
                    // Stopping here also covers the case where the list was already empty before
                    // this call.
                    stopStreaming();
                }
            } catch (Exception e) {
                Log.Error(e);
            }
        }

        /// <summary>
        /// Writes the pre-amp setting through the device manager, mirrors it into the cached sensor
        /// and broadcasts an update. A null device from the manager means no change and no
        /// broadcast.
        /// </summary>
        public void SetPreAmp(string deviceSerial, string sensorSerial, int channel, int preamp) {
            ICOMDevice device = _deviceManager.SetPreAmp(deviceSerial, sensorSerial, channel, preamp);
            if (device == null){
                return;
            }

            // The sensor is chosen by ChannelNumber == channel, so chan always equals channel
            // here. With several sensors on one channel, only the first one's cache is updated.
            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            (sensor as MultimeterSensor).PreAmp = preamp;

            updateDevice(device, chan);
        }

        /// <summary>
        /// Same pattern as SetPreAmp: write through the manager, mirror into the cache, broadcast.
        /// A null device ends silently.
        /// </summary>
        public void SetANumber(string deviceSerial, string sensorSerial, int channel, float number) {
            ICOMDevice device = _deviceManager.SetANumber(deviceSerial, sensorSerial, channel, number);
            if (device == null) {
                return;
            }

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            (sensor as MultimeterSensor).ANumber = number;

            updateDevice(device, chan);
        }

        /// <summary>
        /// Sends the on time, off time and active flag together, then mirrors all three into the
        /// sensor's settings.
        /// </summary>
        public void SetStox(string deviceSerial, string sensorSerial, int channel, int stoxOn, int stoxoff, bool active) {
            ICOMDevice device = _deviceManager.SetStox(deviceSerial, sensorSerial, channel, stoxOn, stoxoff, active);
            if (device == null) {
                return;
            }

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            // The settings are read, changed and assigned back through the property, so the new
            // values reach the sensor whether Stox returns a copy or a shared object.
            Multimeter.Helpers.Stox.StoxSettings settings = (sensor as MultimeterSensor).Stox;
            settings.IsActive = active;
            settings.OnTimeSeconds = stoxOn;
            settings.OffTimeSeconds = stoxoff;
            (sensor as MultimeterSensor).Stox = settings;
            updateDevice(device, chan);
        }

        public void SetStoxActive(string deviceSerial, string sensorSerial, int channel, bool active) {
            // This manager overload takes only the active flag, so the cached on and off times
            // keep their current values.
            ICOMDevice device = _deviceManager.SetStox(deviceSerial, sensorSerial, channel, active);
            if (device == null) {
                return;
            }

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // NOTE: chan CAN also be 4, in which case the settings applys to an Stox Sensor
            // Since we can have several sensors on channel 4 (with stox and then without stox), we have to take this into account.
            int chan = sensor.ChannelNumber;
            Multimeter.Helpers.Stox.StoxSettings settings = (sensor as MultimeterSensor).Stox;
            settings.IsActive = active;
            (sensor as MultimeterSensor).Stox = settings;
            updateDevice(device, chan);
        }

        /// <summary>
        /// Changes only the on time, both on the device and in the cache. The off time and active
        /// flag are left untouched.
        /// </summary>
        public void SetStoxOn(string deviceSerial, string sensorSerial, int channel, int stoxOn) {
            ICOMDevice device = _deviceManager.SetStoxOn(deviceSerial, sensorSerial, channel, stoxOn);
            if (device == null) {
                return;
            }

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // NOTE: chan CAN also be 4, in which case the settings applys to an Stox Sensor
            int chan = sensor.ChannelNumber;
            Multimeter.Helpers.Stox.StoxSettings settings = (sensor as MultimeterSensor).Stox;
            settings.OnTimeSeconds = stoxOn;
            (sensor as MultimeterSensor).Stox = settings;
            updateDevice(device, chan);
        }

        /// <summary>
        /// Changes only the off time, both on the device and in the cache.
        /// </summary>
        public void SetStoxOff(string deviceSerial, string sensorSerial, int channel, int stoxoff) {
            ICOMDevice device = _deviceManager.SetStoxOff(deviceSerial, sensorSerial, channel, stoxoff);
            if (device == null) {
                return;
            }

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // NOTE: chan CAN also be 4, in which case the settings applys to an Stox Sensor
            // Since we can have several sensors on channel 4 (with stox and then without stox), we have to take this into account.
            int chan = sensor.ChannelNumber;
            Multimeter.Helpers.Stox.StoxSettings settings = (sensor as MultimeterSensor).Stox;
            settings.OffTimeSeconds = stoxoff;
            (sensor as MultimeterSensor).Stox = settings;
            updateDevice(device, chan);
        }

        /// <summary>
        /// Same write, mirror and broadcast pattern for the polarisation value.
        /// </summary>
        public void SetPolarisation(string deviceSerial, string sensorSerial, int channel, int pol) {
            ICOMDevice device = _deviceManager.SetPolarisation(deviceSerial, sensorSerial, channel, pol);
            if (device == null) {
                return;
            }

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            (sensor as MultimeterSensor).Polarisation = pol;
            updateDevice(device, chan);
        }

        /// <summary>
        /// Same pattern for the analog-out switch. SetAnalogOutCalibrated depends on this cached
        /// flag when deciding whether to re-send it.
        /// </summary>
        public void SetAnalogOut(string deviceSerial, string sensorSerial, int channel, bool active) {
            ICOMDevice device = _deviceManager.SetAnalogOut(deviceSerial, sensorSerial, channel, active);
            if (device == null) {
                return;
            }

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            (sensor as MultimeterSensor).AnalogOut = active;
            updateDevice(device, chan);
        }

        /// <summary>
        /// Toggles analog input through the device manager. Locally, it then marks every analog-in
        /// sensor on the device that has channel settings as active or inactive, not only the one
        /// on this channel.
        /// </summary>
        public void SetAnalogIn(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            ICOMDevice device = _deviceManager.SetAnalogIn(deviceSerial, sensorSerial, channel, active);
            if (device == null)
            {
                return;
            }

            // A sensor needs both non-null AnalogInChannelSettings and the analogin common type to
            // be updated. Sensors on channels 8 or 9 with another common type are left alone.
            foreach (var sensor in (device as MultimeterDevice).Sensors)
            {
                if ((sensor as MultimeterSensor).AnalogInChannelSettings != null && (sensor as MultimeterSensor).commonSensorType == BriteZaCommonSettingSensorType.analogin)
                {
                    (sensor as MultimeterSensor).AnalogInChannelSettings.AnalogInIsChannelActivatedInFirmware = active;
                    (sensor as MultimeterSensor).AnalogIn = active;
                    (sensor as MultimeterSensor).IsActive = active;
                }
            }
            // The argument channel is broadcast directly, since no single sensor is looked up
            // here.
            updateDevice(device, channel);
        }

        /// <summary>
        /// Writes the calibrated flag, offset and slope together, then mirrors all three into the
        /// cached sensor.
        /// </summary>
        public void SetAnalogOutCalibrated(string deviceSerial, string sensorSerial, int channel, bool calibrated, double offset, double slope) {
            ICOMDevice device = _deviceManager.SetAnalogOutCalibrated(deviceSerial, sensorSerial, channel, calibrated, offset, slope);
            if (device == null) {
                return;
            }

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            (sensor as MultimeterSensor).AnalogOutCalibrated = calibrated;
            (sensor as MultimeterSensor).AnalogOutOffset = offset;
            (sensor as MultimeterSensor).AnalogOutSlope = slope;
            // if we have the analog channel active, but turn calibration off we need to redo the analogOut setting
            if((sensor as MultimeterSensor).AnalogOut && !(sensor as MultimeterSensor).AnalogOutCalibrated) {
                // When analog out is on and calibration was just switched off, analog out is
                // re-sent as on, and the device from that call is the one passed to the broadcast.
                device = _deviceManager.SetAnalogOut(deviceSerial, sensorSerial, channel, true);
            }
            updateDevice(device, chan);
        }

        /// <summary>
        /// Same write, mirror and broadcast pattern for the analog-out temperature calibration
        /// flag.
        /// </summary>
        public void SetAnalogOutTemperature(string deviceSerial, string sensorSerial, int channel, bool analogOutTemperatureCal)
        {
            ICOMDevice device = _deviceManager.SetAnalogOutTemperature(deviceSerial, sensorSerial, channel, analogOutTemperatureCal);
            if (device == null)
            {
                return;
            }
            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            (sensor as MultimeterSensor).AnalogOutTemperatureCal = analogOutTemperatureCal;
            updateDevice(device, chan);
        }

        /// <summary>
        /// Same pattern for the analog-out pressure calibration flag.
        /// </summary>
        public void SetAnalogOutPressure(string deviceSerial, string sensorSerial, int channel, bool analogOutPressureCal)
        {
            ICOMDevice device = _deviceManager.SetAnalogOutPressure(deviceSerial, sensorSerial, channel, analogOutPressureCal);
            if (device == null)
            {
                return;
            }
            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            (sensor as MultimeterSensor).AnalogOutPressureCal = analogOutPressureCal;
            updateDevice(device, chan);
        }

        /// <summary>
        /// Here the manager's result is used without a null test. If no device comes back, the cast
        /// sensor lookup throws out of the operation.
        /// </summary>
        public void SetTemperatureCompensation(string deviceSerial, string sensorSerial, int channel, bool active) {
            ICOMDevice device = _deviceManager.SetTemperatureCompensation(deviceSerial, sensorSerial, channel, active);

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            (sensor as MultimeterSensor).UseTemperatureCompensation = active;
            updateDevice(device, chan);
        }

        /// <summary>
        /// Same flow as SetTemperatureCompensation, for the solubility variant of the flag.
        /// </summary>
        public void SetTemperatureCompensationSolubility(string deviceSerial, string sensorSerial, int channel, bool active) {
            ICOMDevice device = _deviceManager.SetTemperatureCompensationSolubility(deviceSerial, sensorSerial, channel, active);

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            (sensor as MultimeterSensor).UseTemperatureCompensationSolubility = active;
            updateDevice(device, chan);
        }

        /// <summary>
        /// The period in seconds is mirrored into the sensor's SampleFrequency property as is, with
        /// no conversion.
        /// </summary>
        public void SetOptoPeriod(string deviceSerial, string sensorSerial, int channel, int seconds) {
            ICOMDevice device = _deviceManager.SetOptoPeriod(deviceSerial, sensorSerial, channel, seconds);
            if (device == null) {
                return;
            }

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            (sensor as MultimeterSensor).SampleFrequency = seconds;
            updateDevice(device, chan);
        }

        /// <summary>
        /// Same write, mirror and broadcast pattern for the integer offset.
        /// </summary>
        public void SetOffset(string deviceSerial, string sensorSerial, int channel, int offset) {
            ICOMDevice device = _deviceManager.SetOffset(deviceSerial, sensorSerial, channel, offset);
            if (device == null) {
                return;
            }

            ISensor sensor = (device as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel);
            // get the channel from sensor - it may be different if we have a stox
            int chan = sensor.ChannelNumber;
            (sensor as MultimeterSensor).Offset = offset;
            updateDevice(device, chan);
        }

        /// <summary>
        /// Sends a settings contract covering all devices to each open channel. Channels that are
        /// not open, or whose send throws, are removed. Errors are logged and never propagate to
        /// the setter that called it.
        /// </summary>
        private void updateDevice(ICOMDevice iDevice, int channel) {
            try {
                eventLog1.WriteEntry("WCF service UpdateDevice");
                // The count is checked before taking the lock, so with no subscribers no contract
                // is built at all.
                if (_callbackChannels != null && _callbackChannels.Count > 0) {
                    lock (_sycnRoot) {
                        // The contract is built inside the lock, which also holds back
                        // Timer_Elapsed's purge and payload build until this broadcast ends.
                        DeviceContract package = MakeUpdatedDeviceContract(iDevice, channel);

                        // Iterating backwards keeps the indices of unvisited entries valid when
                        // RemoveAt drops the current one.
                        for (int i = _callbackChannels.Count - 1; i >= 0; i--) {
                            var state = ((ICommunicationObject)_callbackChannels[i]).State;
                            if (state != CommunicationState.Opened) {
                                Log.Info($"Detected Non-Open Callback Channel: {_callbackChannels[i].GetHashCode()}");
                                _callbackChannels.RemoveAt(i);
                            } else {
                                try {
                                    _callbackChannels[i].SendDeviceList(package);
                                } catch (Exception exep)  {
                                    Log.Error($"Service threw exception while communicating on Callback Channel: {_callbackChannels[i].GetHashCode()}");
                                    Log.Error($"300: Exception Type: {exep.GetType()} Description: {exep.Message}");
                                    // A failed send drops the channel at once. Unlike in
                                    // Timer_Elapsed, the sends here run one after another while
                                    // the lock is held.
                                    _callbackChannels.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
            } catch (Exception exception) {
                Log.Error($"BriteZaDuplexService updateDevice ex {exception.ToString()}");
            }
        }

        /// <summary>
        /// Same fan-out as updateDevice, but it carries a DeviceAdded contract for the single new
        /// device.
        /// </summary>
        private void addDevice(ICOMDevice iDevice) {
            try {
                if (_callbackChannels != null && _callbackChannels.Count > 0) {
                    lock (_sycnRoot) {
                        DeviceContract package = MakeAddedDeviceContract(iDevice);

                        for (int i = _callbackChannels.Count - 1; i >= 0; i--) {
                            var state = ((ICommunicationObject)_callbackChannels[i]).State;
                            if (state != CommunicationState.Opened) {
                                Log.Info($"Detected Non-Open Callback Channel: {_callbackChannels[i].GetHashCode()}");
                                _callbackChannels.RemoveAt(i);
                            } else {
                                try {
                                    _callbackChannels[i].SendDeviceList(package);
                                } catch (Exception exep) {
                                    Log.Error($"Service threw exception while communicating on Callback Channel: {_callbackChannels[i].GetHashCode()}");
                                    Log.Error($"301: Exception Type: {exep.GetType()} Description: {exep.Message}");
                                    _callbackChannels.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
            } catch (Exception exception) {
                Log.Error($"BriteZaDuplexService addedDevice ex {exception.ToString()}");
            }
        }

        /// <summary>
        /// Applies a field calibration through the device manager. Returns true and broadcasts on
        /// success, and returns false with no broadcast when no device comes back.
        /// </summary>
        public bool SetFieldCalibration(string device, BriteZaCalibration calibration, int channel) {
            ICOMDevice iDevice = _deviceManager.SetFieldCalibration(device, calibration, channel);
            if (iDevice != null) {
                // First throws if the returned device has no sensor on this channel. Otherwise the
                // value equals channel.
                int chan = (iDevice as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel).ChannelNumber;
                updateDevice(iDevice, chan);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as SetFieldCalibration, but it hands a NitrateCalibration to the manager's
        /// SetFieldCalibration overload.
        /// </summary>
        public bool SetNitrateFieldCalibration(string device, NitrateCalibration calibration, int channel) {
            ICOMDevice iDevice = _deviceManager.SetFieldCalibration(device, calibration, channel);
            if (iDevice != null) {
                int chan = (iDevice as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel).ChannelNumber;
                updateDevice(iDevice, chan);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Routes a BriteZaTwoPointCalibration to the manager's optode calibration; the result and
        /// broadcast rules are the same as for SetFieldCalibration.
        /// </summary>
        public bool SetFieldCalibrationOptodeUni(string device, BriteZaTwoPointCalibration calibration, int channel) {
            ICOMDevice iDevice = _deviceManager.SetFieldCalibrationOptode(device, calibration, channel);
            if (iDevice != null) {
                int chan = (iDevice as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel).ChannelNumber;
                updateDevice(iDevice, chan);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as SetFieldCalibrationOptodeUni, but with the TwoPointCalibration overload.
        /// </summary>
        public bool SetFieldCalibrationOptode(string device, TwoPointCalibration calibration, int channel) {
            ICOMDevice iDevice = _deviceManager.SetFieldCalibrationOptode(device, calibration, channel);
            if (iDevice != null) {
                int chan = (iDevice as MultimeterDevice).Sensors.First(s => (s as MultimeterSensor).ChannelNumber == channel).ChannelNumber;
                updateDevice(iDevice, chan);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reports only whether the manager returned a device. No broadcast follows, so subscribers
        /// are not told of any change.
        /// </summary>
        public bool CalibrateHighOptode(string device) {
            if (_deviceManager.CalibrateHighOptode(device) != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as CalibrateHighOptode for the low calibration point.
        /// </summary>
        public bool CalibrateLowOptode(string device) {
            if (_deviceManager.CalibrateLowOptode(device) != null) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Passes the manager's result through unchanged, including null if the manager returns it.
        /// </summary>
        public double[] ReadOptodeCalibrationResult(string device) {
            return _deviceManager.ReadOptodeCalibrationResult(device);
        }

        /// <summary>
        /// The result comes solely from GetDeviceSensorValue, so it is 0 when either serial does
        /// not match or the lookup throws.
        /// </summary>
        public double GetLatestValue(double maxperiod, double samplePeriod, string deviceSerial, string sensorSerial) {
            IEnumerable<ICOMDevice> devices = _deviceManager.GetDevices();

            return GetDeviceSensorValue(deviceSerial, sensorSerial);
        }

        /// <summary>
        /// Returns the manager's live enumeration, or null if GetDevices threw. The exception is
        /// logged at Info level.
        /// </summary>
        public IEnumerable<ICOMDevice> GetComDevices() {
            eventLog1.WriteEntry("BriteZa WCF service GetComDevices");
            Log.Info("BriteZa WCF service GetComDevices");
            IEnumerable<ICOMDevice> list = null;
            try {
                list = _deviceManager.GetDevices();
            } catch (Exception ex) {
                Log.Info($"BriteZaDuplexService GetComDevices ex: {ex.ToString()}");
            }
            return list;
        }

        /// <summary>
        /// Returns the first known device in the manager's order, or null when there are none or
        /// the lookup threw.
        /// </summary>
        public ICOMDevice GetComDevice() {
            String msg = "BriteZa WCF service GetComDevice";
            eventLog1.WriteEntry(msg);
            Log.Info(msg);
            ICOMDevice device = null;
            try {
                device = _deviceManager.GetDevices().FirstOrDefault();
            } catch (Exception ex) {
                Log.Info($"BriteZaDuplexService GetComDevice ex: {ex.ToString()}");
            }
            return device;
        }


        /// <summary>
        /// Wraps MakeDeviceContract, so it lists only active devices and starts discovery when none
        /// are known yet.
        /// </summary>
        public DeviceContract GetDevices() {
            String msg = "BriteZa WCF service GetDevices";
            eventLog1.WriteEntry(msg);
            Log.Info(msg);
            DeviceContract dc = null;
            try {
                dc = MakeDeviceContract();
            } catch (Exception ex) {
                Log.Error($"BriteZaDuplexService GetDevices ex: {ex.ToString()}");
            }
            // Counts the contract's Devices for the log before returning it.
            Log.Info($"BriteZaDuplexService.GetDevices() returning {dc.Devices.Count().ToString()} devices");
            return dc;
        }

        /// <summary>
        /// Same as GetDevices without the count log. Failures are logged at Info level, and null is
        /// returned.
        /// </summary>
        public DeviceContract GetDevice() {
            String msg = "BriteZa WCF service GetDevice";
            eventLog1.WriteEntry(msg);
            Log.Info(msg);
            DeviceContract dc = null;
            try {
                dc = MakeDeviceContract();
            } catch (Exception ex) {
                Log.Info($"BriteZaDuplexService GetDevice ex: {ex.ToString()}");
            }
            return dc;
        }
    }
}
