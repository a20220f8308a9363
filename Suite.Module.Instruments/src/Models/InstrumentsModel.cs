/*
 * Holds the list of instruments, one per device sensor with a connected flag, and turns it into
 * the device set an experiment runs with. In New mode the list is rebuilt from each device-set
 * change the device manager reports, after which InstrumentsChanged is raised. In Loaded mode it
 * is rebuilt once from the devices already on the device manager. StartExperiment groups connected
 * sensors per device, stores and saves that set, hooks each sensor's Reconfigured event to save it
 * again, then starts background IO on every device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Firesting;
using Suite.Device.FieldMultimeter;
using Suite.Device.Interfaces;
using Suite.Device.Multimeter;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Events;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Instruments.Services;

namespace Suite.Module.Instruments.Models
{
    public class InstrumentsModel : IInstrumentsModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly IInstrumentsService _service;
        private readonly IAppInfrastructure _appInfrastructure;

        /// <summary>
        /// Null until a device-set change arrives (New mode) or the constructor loads it (Loaded
        /// mode); Disconnect sets it back to null.
        /// </summary>
        private IList<Instrument> _instruments;

        public InstrumentsModel(IInstrumentsService service, IAppInfrastructure appInfrastructure)
        {
            Log.Info("Instruments Module initializing");
            _service = service;
            _appInfrastructure = appInfrastructure;

            // Only New and Loaded are handled. Under any other mode no handler is attached and
            // Instruments stays null, so StartExperiment takes its no-instruments path.
            switch (_appInfrastructure.AppMode)
            {
                case AppMode.New:
                    _appInfrastructure.DeviceManager.AllDaqDevicesChanged += InfrastructureOnDaqDevicesChanged;
                    break;
                case AppMode.Loaded:
                    Instruments = LoadInstruments();
                    break;
            }
        }


        public void Disconnect()
        {
            // Detaches before clearing, so a later device-set change no longer rebuilds the list;
            // a following StartExperiment then sees null Instruments.
            _appInfrastructure.DeviceManager.AllDaqDevicesChanged -= InfrastructureOnDaqDevicesChanged;
            Instruments = null;
        }

        private void InfrastructureOnDaqDevicesChanged(object sender, DevicesChangedEventArgs eventArgs)
        {
            Log.Info("Devices changed");
            // Devices may be null; the null-conditional passes null on, and CreateInstruments then
            // returns an empty list. Cast is lazy, so an element that is not an IDAQDevice throws
            // InvalidCastException inside CreateInstruments' loop.
            Instruments = CreateInstruments(eventArgs.Devices?.Cast<IDAQDevice>());
            // Raised after the list is replaced so handlers read the new Instruments; the event
            // args are null.
            if (InstrumentsChanged != null)
                InstrumentsChanged(this, null);
        }

        public event EventHandler InstrumentsChanged;

        public IList<Instrument> Instruments
        {
            get { return _instruments; }
            set
            {
                _instruments = value;
            }
        }

        /// <summary>
        /// Keeps no local state: reads and writes go straight to the device manager's flag.
        /// </summary>
        public bool IsScanning
        {
            get { return _appInfrastructure.DeviceManager.IsScanning; }
            set { _appInfrastructure.DeviceManager.IsScanning = value; }
        }

        public void Scan()
        {
            Log.Info("Scanning new instruments.");
            // The flag is set before ScanDaqDevices is called, so it already reads true while the
            // scan runs.
            _appInfrastructure.DeviceManager.IsScanning = true;
            _appInfrastructure.DeviceManager.ScanDaqDevices();
        }

        public void StartExperiment()
        {
            Log.Info("Starting experiment");
            // When Instruments is null nothing is stored or saved, so ExperimentDaqDevices keeps
            // whatever it held before and the IO loop below still runs over it.
            if (Instruments != null)
            {
                var daqDevices = new List<AppDaqDevice>();
                // An empty list still stores and saves an empty device set.
                if (Instruments.Count > 0)
                {
                    IDAQDevice currentDevice = null;
                    // Only a placeholder: the first iteration replaces it whenever the first
                    // instrument has a device, since that device differs from the null
                    // currentDevice.
                    var deviceInstance = new AppDaqDevice();
                    // Groups by a change in the instrument.Device reference, so one device's
                    // instruments must be adjacent, as CreateInstruments and LoadInstruments add
                    // them. Example: [D1 s0 connected, D1 s1 not, D2 s0 connected] yields D1 with
                    // [s0] and D2 with [s0]. A device whose sensors are all unconnected still gets
                    // an entry with no sensors.
                    foreach (var instrument in Instruments)
                    {
                        if (currentDevice != instrument.Device)
                        {
                            if (currentDevice != null)
                            {
                                daqDevices.Add(deviceInstance);
                            }
                            currentDevice = instrument.Device;
                            deviceInstance = new AppDaqDevice
                            {
                                Device = instrument.Device,
                                Sensors = new List<ISensor>()
                            };
                        }

                        if (instrument.IsConnected)
                        {
                            deviceInstance.Sensors.Add(instrument.Sensor);
                        }
                    }
                    // The last group is never closed inside the loop, so it is added here.
                    daqDevices.Add(deviceInstance);
                }

                // Stored before the IO loop, which reads the device set from the device manager
                // rather than from the local list.
                _appInfrastructure.DeviceManager.ExperimentDaqDevices = daqDevices;
                
                // Saved under the current experiment id; TrackDeviceReconfiguration then saves the
                // same list again whenever any of its sensors is reconfigured.
                _service.SaveDevices(_appInfrastructure.ExperimentSettings.ExperimentId, daqDevices);
                TrackDeviceReconfiguration(daqDevices);
            }
            else
            {
                Log.Warn("Can't start experiment, no instruments.");
            }

            if (_appInfrastructure.DeviceManager.ExperimentDaqDevices != null)
            {
                foreach (var daqDevice in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                {
                    // Exact type comparison: a subclass of FirestingDeviceV2 takes the plain
                    // StartIOBackground branch.
                    if (daqDevice.Device.GetType() == typeof(Suite.Device.Firesting.FirestingDeviceV2))
                    {
                        bool channel_1_CB = false;
                        bool channel_2_CB = false;

                        //we find all the FR instrumnets that belong to this device to know if aux 1 and aux2 are selected or not
                        string serialNo = daqDevice.Device.SerialNumber;
                        int device_channel = (daqDevice.Device as Suite.Device.Firesting.FirestingDeviceV2).DeviceChannelNumber;
                        
                            // Searches every instrument, connected or not, for FirestingDeviceV2
                            // devices with the same serial number and channel number; a null
                            // Instruments gives an empty list.
                            List<Instrument> instrumentsToClose = new List<Instrument>((Instruments ?? new List<Instrument>()).Where(s => s.Device is Suite.Device.Firesting.FirestingDeviceV2 &&
                            ((s.Device as Suite.Device.Firesting.FirestingDeviceV2).DeviceChannelNumber == device_channel) && s.Device.SerialNumber == serialNo));

                        // IO starts only when exactly two instruments match, and their connected
                        // flags are passed in list order as the two arguments. With any other
                        // count, this device gets no StartIOBackground call.
                        if (instrumentsToClose != null && instrumentsToClose.Count() == 2)
                        {

                            channel_1_CB = instrumentsToClose[0].IsConnected;
                            channel_2_CB = instrumentsToClose[1].IsConnected;

                            (daqDevice.Device as Suite.Device.Firesting.FirestingDeviceV2).StartIOBackground(channel_1_CB, channel_2_CB);

                        }
                        
                    }
                    else
                    {
                        // Every other device starts background IO with no channel arguments.
                        daqDevice.Device.StartIOBackground();
                    }

                }
            }
            else
            {
                Log.Warn("Can't start streaming data, no instruments.");
            }
        }

        /// <summary>
        /// Rebuilds instruments from the device set already on the device manager, one per saved
        /// sensor and all marked connected. They are added in device order, so StartExperiment
        /// groups them back the same way.
        /// </summary>
        private IList<Instrument> LoadInstruments()
        {
            Log.Info("Loading instruments.");
            IList<Instrument> instruments = new List<Instrument>();
            if (_appInfrastructure.DeviceManager.ExperimentDaqDevices != null)
            {
                foreach (var daqDevice in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                {
                    foreach (var sensor in daqDevice.Sensors)
                    {
                        // The third argument is true here, since this method runs only from the
                        // constructor's Loaded case.
                        var instrument = new Instrument(daqDevice.Device, sensor, _appInfrastructure.AppMode==AppMode.Loaded)
                        {
                            IsConnected = true
                        };
                        var c = _appInfrastructure.CalibrationsHelper.GetSelectedCalibration(sensor);
                        instruments.Add(instrument);
                    }
                }

                // Hooks save-on-reconfigure for the loaded set; when the set is null nothing is
                // hooked and an empty list is returned.
                TrackDeviceReconfiguration(_appInfrastructure.DeviceManager.ExperimentDaqDevices);
            }
            return instruments;
        }

        /// <summary>
        /// Builds one instrument per sensor of each device, in device order, setting the connected
        /// flag and in some cases rewriting the sensor's type and unit by device kind. A null
        /// sequence logs a warning and yields an empty list.
        /// </summary>
        private IList<Instrument> CreateInstruments(IEnumerable<IDAQDevice> daqDevices)
        {
            Log.Info("Creating instrument from devices");
            var instruments = new List<Instrument>();
            if (daqDevices != null)
            {
                foreach (var daqDevice in daqDevices)
                {
                    // Rate experiments leave FieldMultimeter devices out entirely, so they produce
                    // no instruments.
                    if (_appInfrastructure.ExperimentSettings != null
                        && _appInfrastructure.ExperimentSettings.Type == ExperimentType.Rate
                        && daqDevice.DeviceType == DeviceType.FieldMultimeter)
                    {
                        continue;
                    }
                    // Computed per device but applied only in the last branch, to non-Firesting
                    // sensors of devices that no earlier branch matched.
                    var defaultSensorType = GetDefaultSensorType(daqDevice);
                    foreach (var sensor in daqDevice.Sensors)
                    {
                        // Starts connected; the branches below may clear it.
                        bool isConnected = true;

                        // This branch casts the sensor to MultimeterSensor, so a sensor of another
                        // class on these devices throws InvalidCastException.
                        if (IsMultimeterType(daqDevice))
                        {
                            if (!((MultimeterSensor)sensor).IsInserted)
                            {
                                isConnected = false;
                            }
                            // MicroCYRANA6 channels 4 and 5, and MicroCYRANA4 channels 2 and 3
                            // below, are forced to temperature type and unit and start unconnected
                            // even when inserted.
                            if (daqDevice.DeviceType == DeviceType.MicroCYRANA6 && ((sensor.ChannelNumber == 4) || (sensor.ChannelNumber == 5)))
                            {
                                sensor.Type = SensorType.Temperature;
                                sensor.Unit = SensorUnit.Temperature;
                                isConnected = false;
                            }
                            if (daqDevice.DeviceType == DeviceType.MicroCYRANA4 && ((sensor.ChannelNumber == 2) || (sensor.ChannelNumber == 3)))
                            {
                                sensor.Type = SensorType.Temperature;
                                sensor.Unit = SensorUnit.Temperature;
                                isConnected = false;
                            }
                        }
                        else if (daqDevice.DeviceType == DeviceType.FieldMultimeter)
                        {
                            // Same inserted check as the multimeter branch, through a
                            // FieldMultimeterSensor cast.
                            if (!((FieldMultimeterSensor)sensor).IsInserted)
                            {
                                isConnected = false;
                            }
                        }
                        else if (daqDevice is Suite.Device.MiniDataLogger.Device)
                        {
                        }
                        else if (IsBriteZaType(daqDevice))
                        {
                            // BriteZa channels start checked only when a sensor type is set.
                            isConnected = sensor.Type != SensorType.None;
                            
                        }
                        else if (!(sensor is FirestingSensor) && !(sensor is FirestingSensorV2))
                        {
                           // Firesting sensors keep their type and stay connected; any other
                           // sensor here gets the device's default type, for example GasV for a
                           // GasInterface device.
                           sensor.Type = defaultSensorType;
                        }

                        // MiniDataLogger sensors reach here unchanged and connected; the
                        // two-argument constructor is used, unlike in LoadInstruments.
                        var instrument = new Instrument(daqDevice, sensor){IsConnected = isConnected};
                        instruments.Add(instrument);
                    }
                }
            }
            else
            {
                Log.Warn("No devices.");
            }

            return instruments;
        }

        /// <summary>
        /// Materializes the set once so that every handler saves the same list. Each sensor's
        /// Reconfigured event then saves the whole set, reading ExperimentId at the time the event
        /// fires.
        /// </summary>
        private void TrackDeviceReconfiguration(IEnumerable<AppDaqDevice> daqDevices)
        {
            var daqDevicesList = daqDevices.ToList();
            foreach (var daqDevice in daqDevicesList)
            {
                foreach (var sensor in daqDevice.Sensors)
                {
                    sensor.Reconfigured += (s, e) => _service.SaveDevices(_appInfrastructure.ExperimentSettings.ExperimentId, daqDevicesList);
                }
            }
        }

        private void OnInstrumentReconfigured(object sender, EventArgs eventArgs)
        {
        }

        /// <summary>
        /// True for Multimeter and both MicroCYRANA types, which share the MultimeterSensor
        /// handling in CreateInstruments.
        /// </summary>
        private bool IsMultimeterType(IDAQDevice d)
        {
            DeviceType daqDeviceType = d.DeviceType;
            if ((daqDeviceType == DeviceType.Multimeter) || (daqDeviceType == DeviceType.MicroCYRANA6) || (daqDeviceType == DeviceType.MicroCYRANA4))
            { return true; }
            return false;
        }

        /// <summary>
        /// True for BriteZa and BriteZaMultimeter.
        /// </summary>
        private bool IsBriteZaType(IDAQDevice d)
        {
            DeviceType daqDeviceType = d.DeviceType;
            if ((daqDeviceType == DeviceType.BriteZa)||(daqDeviceType==DeviceType.BriteZaMultimeter))
            { return true; }
            return false;
        }

        /// <summary>
        /// Default sensor type by device kind: all three FW kinds map to FWPresent, and any kind
        /// not listed maps to Pressure.
        /// </summary>
        private SensorType GetDefaultSensorType(IDAQDevice device)
        {
            DeviceType daqDeviceType = device.DeviceType;
            switch (daqDeviceType)
            {
                case DeviceType.GasInterface: return SensorType.GasV;
                case DeviceType.TemperatureDiffInterface: return SensorType.Temperature;
                case DeviceType.GeigerCounterInterface: return SensorType.RadiationCpm;
                case DeviceType.FW: return SensorType.FWPresent;
                case DeviceType.FW_USB: return SensorType.FWPresent;
                case DeviceType.FW_Iolite:return SensorType.FWPresent;
                default: return SensorType.Pressure;
            }
        }
    }
}
