/*
 * Keeps an observable list of DeviceModel rows, one per device channel, and fills it from one of
 * two sources chosen by ViewMode. In standalone mode (ViewMode 2) it opens a DataService with a
 * duplex callback: device-list callbacks pass through ParseDevices into SetDeviceObjects, which
 * rebuilds the list, and measurement callbacks copy the latest values into the matching rows. In
 * that mode a one-shot ten-second timer reconnects whenever no callback has restarted it in time.
 * In suite mode a sensor selection replaces the list with a single row, and MsgDeviceChanged
 * messages update the matching row in place. Rows are matched by device serial plus channel
 * number, and UpdateToSensor is cleared while a row is filled and set again afterwards. Collection
 * and row change events keep LookingForDevices and LookingForSensors in step with the list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using log4net;

using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;


using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Device.BriteZa.BriteZaDuplexServiceInterface;
using Suite.Device.BriteZa.BriteZaDuplexServiceLibrary;
using Suite.Device.BriteZa.BriteZaServiceClient;

using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.BriteZa.Dashboard.Helpers;
using Suite.Module.BriteZa.Dashboard.Models;
using Suite.Module.BriteZa.Dashboard.Services;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.ComponentModel;
using System.Security.Cryptography;
using Suite.Utilities.Helpers;
using Suite.Device.Enums.SensorProperties;
using Suite.Foundation;
using Suite.Utilities.ViewModel;

namespace Suite.Module.BriteZa.Dashboard.ViewModels
{
    /// <summary>
    /// View model for the BriteZa dashboard. It keeps one DeviceModel per displayed channel, fed
    /// either by the device service callbacks (standalone) or by the selected sensor (suite).
    /// </summary>
    public class DeviceViewModel : INotifyPropertyChanged
    {
        private List<BriteZaMmm> briteZaDevices;
        DataService dataService;
        private BriteZaDuplexCallback britezaCB;
        private FixedSizedQueue<double> stdDevQ;

        private readonly static ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        SensorPropertiesHelper propertiesHelper;

        private readonly IAppInfrastructure _appInfrastructure;

        Thread thread;
        private bool UpdateToSensor = false;


        private System.Timers.Timer connectionTimer;
        /// <summary>
        /// Interval in milliseconds for the System.Timers.Timer, so 10000 gives a ten-second wait
        /// before a reconnect attempt.
        /// </summary>
        private double connectionTimerInterval = 10000;
        private bool lookingForDevices;
        private bool lookingForSensors;

        private BritezaDashboardConfigurationMode configurationMode;
        private bool showStandAlone;
        private bool deviceChannelHasSensor;
        public System.Windows.Media.Brush settingsBackground;
        public System.Windows.Media.Brush settingsBackgroundFrameColor;
        /// <summary>
        /// Set only through ViewMode: the value 2 selects standalone communication, and any other
        /// value selects suite mode.
        /// </summary>
        int viewMode;
        bool loadedFromSuite = false;
        ObservableCollection<DeviceModel> _Devices;
        public System.Windows.Media.Brush deviceStatusColor;
        System.Windows.Visibility settingsVisibility;
        System.Windows.Visibility deviceControlVisibility;
        public ICommand SelectCommand { get; set; }
        ISensor selectedIsensor;
        /// <summary>
        /// Read by SetDeviceObjects to decide whether channels named as pressure or STOX channels
        /// stay in the list; CheckForPressureDisplay sets it once during construction.
        /// </summary>
        public bool DisplayPressureChannel = false;

        /// <summary>
        /// The dashboard of the application's amplifiers: it shows the channel settings of the
        /// sensor its view selects and follows the changes other views make to them.
        /// </summary>
        public DeviceViewModel(IAppInfrastructure appInfrastructure)
        {
            _appInfrastructure = appInfrastructure;
            propertiesHelper = new SensorPropertiesHelper();
            // The command parameter is cast to string and handed to SetSelectedDevice(string), so
            // a bound tag has to be a string of the form "channel|serial"; any other parameter
            // type throws InvalidCastException.
            SelectCommand = new RelayCommand(channelTag => SetSelectedDevice((string)channelTag));
            // The flag is settled before any message handler is registered, so it is already in
            // place for every later call to SetDeviceObjects.
            CheckForPressureDisplay();
            RegisterEventsMessages();
        }

        /// <summary>
        /// Subscribes onDeviceChanged to MsgDeviceChanged. Any exception is logged and swallowed,
        /// so construction still completes without the subscription.
        /// </summary>
        public void RegisterEventsMessages()
        {
            try
            {
                Log.Debug("Suite.Module.BriteZa.Dashboard.ViewModels.DeviceViewModel() RegisterEventsMessages 1");
                _appInfrastructure.Messenger.Register<MsgDeviceChanged>(this, onDeviceChanged, false);
                Log.Debug("Suite.Module.BriteZa.Dashboard.ViewModels.DeviceViewModel() RegisterEventsMessages 2");
            }
            catch (Exception ex) { Log.Error(ex); }
        }

        /// <summary>
        /// Only the presence of a marker file under the common application data folder matters; its
        /// contents are not read. Because this runs only in the constructor, creating or deleting
        /// the file later has no effect on an existing instance.
        /// </summary>
        private void CheckForPressureDisplay()
        {
            var filen = "svc.ui.unipressure";
            var commonFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Cyveto\\uSense Solutions\\\\" + filen;
            if(File.Exists(commonFilesPath))
            {
                DisplayPressureChannel = true;
            }
        }

        /// <summary>
        /// Runs on the finalizer thread and only shuts down the data service through
        /// initiateShutdown; the timer and thread are handled by Exit.
        /// </summary>
        ~DeviceViewModel()
        {
            Log.Debug("DeviceViewModel destructor");

            initiateShutdown();
            Log.Debug("DeviceViewModel destructor end");
        }

        private void BriteZaSensorSettingsChanged(MsgSelectedBriteZaSensorSettingsChanged obj)
        {
        }

        /// <summary>
        /// Shuts down the current DataService, if one exists, and does nothing else; the connection
        /// timer is left as it is.
        /// </summary>
        public void initiateShutdown()
        {
            Log.Debug("initiateShutdown()");

            if (dataService != null)
            {
                dataService.ShutDown();
            }
            Log.Debug("initiateShutdown() end");

        }

        /// <summary>
        /// Stops the timer before shutting down the service, so a later Elapsed does not call
        /// EstablishConnection again once shutdown has begun. The service is shut down last.
        /// </summary>
        public void Exit()
        {
            if (connectionTimer != null)
            {
                connectionTimer.Enabled = false;
                connectionTimer.Dispose();
            }
            if (thread != null)
            {
                thread.Abort();
                thread = null;
            }
            if (dataService != null)
            {
                dataService.ShutDown();
            }

        }





        #region Observable properties


        /// <summary>
        /// Raises a change notification on every assignment, even when the value is unchanged;
        /// UpdateLookingState writes it on each recalculation.
        /// </summary>
        public bool LookingForDevices
        {
            get { return lookingForDevices; }
            set
            {
                lookingForDevices = value;
                RaisePropertyChanged("LookingForDevices");
            }
        }
        public bool LookingForSensors
        {
            get { return lookingForSensors; }
            set
            {
                lookingForSensors = value;
                RaisePropertyChanged("LookingForSensors");
            }
        }

        /// <summary>
        /// Applies settings from another view to the row with the same channel and device serial.
        /// When no row matches, the message is ignored, and when several rows match, only the first
        /// is updated. If an exception is thrown partway through, it is logged and that row keeps
        /// UpdateToSensor false.
        /// </summary>
        private void onDeviceChanged(MsgDeviceChanged obj)
        {            
            try
            {                
                Log.Debug("onDeviceChanged 1. Channel: " + obj.channel.ToString());
                if (Devices.Any(d => d.ChannelNumber == obj.channel && d.DeviceSerial == obj.deviceSerial))
                {
                    var dm = Devices.First(d => d.ChannelNumber == obj.channel && d.DeviceSerial == obj.deviceSerial);
                    // UpdateToSensor stays false for the whole copy and is only set to true again
                    // at the end, so the row receives the new values as one batch.
                    dm.UpdateToSensor = false;
                    dm.loadedFromSuite = true;
                    dm.Polarisation = obj.Polarisation;
                    // The incoming PreAmp value is shifted down by one to form PreAmpRange, so
                    // PreAmp 1 gives range 0 and PreAmp 3 gives range 2. The same offset is
                    // applied in SetSelectedBriteZaDevice, SetSelectedBriteZaDeviceLoaded and
                    // SetDeviceObjects, so all four must change together.
                    dm.PreAmpRange = obj.PreAmp - 1;
                    dm.ANumberFactory = obj.ANumberFactory;
                    dm.ANumber = obj.ANumber;
                    dm.Offset = obj.Offset;
                    dm.IsStoxSensor = obj.IsStoxSensor;
                    dm.UseStox = obj.StoxIsActive;
                    dm.StoxOnTime = obj.StoxOnTime;
                    dm.StoxOffTime = obj.StoxOffTime;
                    dm.UseAnalogOut = obj.AnalogOut;
                    dm.UseAnalogOutCalibrated = obj.AnalogOutCalibrated;
                    dm.AnalogOutputSlope = obj.AnalogOutCalibratedSlope;
                    dm.AnalogOutputOffset = obj.AnalogOutCalibratedOffset;
                    dm.ChannelIsActive = obj.ChannelIsActive;
                    // CheckBeginInvokeOnUI runs the action at once on the UI thread but queues it
                    // from any other thread, so these two flags may be applied after
                    // UpdateToSensor has already been set to true below.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => { dm.UseTemperatureCompensation = obj.UseTemperatureCompensation; dm.UseTemperatureCompensationSolubility = obj.UseTemperatureCompensationSolubility; });

                    dm.Salinity = obj.Salinity;
                    dm.UpdateToSensor = true;                   
                }
                Log.Debug("onDeviceChanged 2");
            }
            catch (Exception ex) { Log.Error(ex); }
            Log.Debug("onDeviceChanged 3");
        }

        #region Configuration

        public BritezaDashboardConfigurationMode ConfigurationMode
        {
            get { return configurationMode; }
            set
            {
                configurationMode = value;
                RaisePropertyChanged("ConfigurationMode");
            }
        }

        /// <summary>
        /// Also raises HasTempCompensation, so bindings on that name are read again whenever the
        /// mode changes.
        /// </summary>
        public bool ShowStandAlone
        {
            get { return showStandAlone; }
            set
            {
                showStandAlone = value;
                RaisePropertyChanged("ShowStandAlone");
                RaisePropertyChanged("HasTempCompensation");
            }
        }

        public bool DeviceChannelHasSensor
        {
            get { return deviceChannelHasSensor; }
            set
            {
                deviceChannelHasSensor = value;
                RaisePropertyChanged("DeviceChannelHasSensor");
            }
        }

        public Brush SettingsBackground
        {
            get
            {
                return settingsBackground;
            }
            set
            {
                settingsBackground = value;
                RaisePropertyChanged("SettingsBackground");
            }
        }

        public Brush SettingsBackgroundFrameColor
        {
            get
            {
                return settingsBackgroundFrameColor;
            }
            set
            {
                settingsBackgroundFrameColor = value;
                RaisePropertyChanged("SettingsBackgroundFrameColor");
            }
        }


        /// <summary>
        /// The setter raises no notification for ViewMode itself. For example, assigning 2 starts
        /// communication and switches to standalone styling, while assigning 1 clears both looking
        /// flags and switches to suite styling.
        /// </summary>
        public int ViewMode
        {
            get
            {
                return viewMode;
            }
            set
            {
                viewMode = value;
                if (viewMode == 2)
                {
                    // runCommunication runs before LoadedFromSuite becomes false, so the first
                    // connection attempt is made while the rows still carry the previous mode.
                    runCommunication();
                    LoadedFromSuite = false;
                }
                else
                {
                    LookingForSensors = false;
                    LookingForDevices = false;
                    // LoadedFromSuite does not recalculate the looking flags, which is why they
                    // are cleared explicitly just above.
                    LoadedFromSuite = true;
                }
            }
        }

        /// <summary>
        /// Setting this pushes the flag to every row currently in Devices and switches the settings
        /// brushes. Rows added later do not get the flag from here: SetSelectedBriteZaDevice sets
        /// it on its own row, and SetDeviceObjects does not set it.
        /// </summary>
        public bool LoadedFromSuite
        {
            get
            {
                return loadedFromSuite;
            }
            set
            {
                loadedFromSuite = value;
                foreach (var d in Devices)
                {
                    d.LoadedFromSuite = loadedFromSuite;
                }
                
                if (loadedFromSuite)
                {
                    ShowStandAlone = false;
                    SettingsBackground = (SolidColorBrush)new BrushConverter().ConvertFrom("#FBFBFB");
                    SettingsBackgroundFrameColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#FBFBFB");                    
                }
                else
                {
                    ShowStandAlone = true;
                    SettingsBackground = new SolidColorBrush(Colors.LightGray);
                    SettingsBackgroundFrameColor = (SolidColorBrush)new BrushConverter().ConvertFrom("#CAD22B");
                }
                RaisePropertyChanged("LoadedFromSuite");
            }
        }
        #endregion

        /// <summary>
        /// The timer is built and wired before EstablishConnection, so a callback that arrives
        /// during Init can already restart it through ResetConnectionTimer. With AutoReset false it
        /// fires once per start.
        /// </summary>
        private void runCommunication()
        {
            connectionTimer = new System.Timers.Timer(connectionTimerInterval);
            connectionTimer.AutoReset = false;
            connectionTimer.Elapsed += ConnectionTimer_Elapsed;
            EstablishConnection();
            connectionTimer.Enabled = true;
        }


        #region Dashboard data connection
        /// <summary>
        /// Replaces the service and callback on every call: any previous DataService is shut down
        /// first, and a fresh callback gets both handlers attached. The callback must be assigned
        /// to deviceCb before Init.
        /// </summary>
        private void EstablishConnection()
        {
            Log.Info("EstablishConnection()  - SERVICE UI");

            if (dataService != null) dataService.ShutDown();
            dataService = null;
            dataService = new DataService();

            britezaCB = null;
            britezaCB = new BriteZaDuplexCallback();
            britezaCB.DeviceMeasurementEvent += BriteZaListDuplexCallback_DeviceMeasurementEvent;
            britezaCB.DevicesServiceCallbackEvent += BriteZaListDuplexCallback_DevicesServiceCallbackEvent;
            dataService.deviceCb = britezaCB;
            dataService.Init();
        }

        /// <summary>
        /// Runs on a thread-pool thread, because the timer has no synchronizing object, so the
        /// property changes raised here come from that thread. Since AutoReset is false, the
        /// restart below is what makes reconnection repeat every interval until a callback arrives.
        /// </summary>
        private void ConnectionTimer_Elapsed(object sender, ElapsedEventArgs e)
        {

            try
            {
                Log.Debug("ConnectionTimer elapsed! Service UI");
                EstablishConnection();
                ResetConnectionTimer();
                // Set after the reconnect so the view shows a search for devices until the next
                // device list comes in.
                LookingForDevices = true;

            }
            catch (Exception ex) { Log.Error("ConnectionTimer_Elapsed(): " + ex.ToString()); }
        }

        /// <summary>
        /// Stop followed by Start restarts the full interval, so each callback pushes the next
        /// reconnect a further ten seconds away. The null check covers suite mode, where no timer
        /// is ever created.
        /// </summary>
        private void ResetConnectionTimer()
        {
            try
            {
                if (connectionTimer != null)
                {
                    connectionTimer.Stop();
                    connectionTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Log.Error("ResetConnectionTimer(): " + ex.ToString());
            }
        }
        /// <summary>
        /// Set to true by the callbacks and never set back to false in this class; as an
        /// auto-property it raises no change notification.
        /// </summary>
        public bool IsConnectedToService { get; set; }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the delegate to a local keeps a handler that unsubscribes between the null check
        /// and the call from causing a NullReferenceException.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The getter creates an empty collection on first use but attaches no watchers to it, so
        /// only a collection assigned through the setter has its CollectionChanged and row events
        /// observed.
        /// </summary>
        public ObservableCollection<DeviceModel> Devices
        {
            get
            {
                if (_Devices == null)
                {
                    _Devices = new ObservableCollection<DeviceModel>();
                }
                return _Devices;
            }
            set
            {
                // Handlers come off the old collection before the swap, so rows that are no longer
                // listed stop calling UpdateLookingState. A null value makes the Count call below
                // throw.
                DetachDeviceWatchers(_Devices);
                _Devices = value;
                Log.Info("Dashboard: received BriteZa list: " + _Devices.Count().ToString());
                RaisePropertyChanged("Devices");
                AttachDeviceWatchers(_Devices);
                UpdateLookingState();
            }
        }

        /// <summary>
        /// Subscribes to the collection and to each row it holds at this moment; null rows are
        /// skipped. Rows added later are picked up by Devices_CollectionChanged.
        /// </summary>
        private void AttachDeviceWatchers(ObservableCollection<DeviceModel> devices)
        {
            if (devices == null)
            {
                return;
            }

            devices.CollectionChanged += Devices_CollectionChanged;

            foreach (var device in devices)
            {
                if (device != null)
                {
                    device.PropertyChanged += Device_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Mirrors AttachDeviceWatchers and also accepts null, which happens on the first
        /// assignment, when no collection exists yet.
        /// </summary>
        private void DetachDeviceWatchers(ObservableCollection<DeviceModel> devices)
        {
            if (devices == null)
            {
                return;
            }

            devices.CollectionChanged -= Devices_CollectionChanged;

            foreach (var device in devices)
            {
                if (device != null)
                {
                    device.PropertyChanged -= Device_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Moves row subscriptions from removed items to added items, then recalculates the looking
        /// state. ObservableCollection.Clear raises a Reset with null OldItems, so rows removed by
        /// Clear keep their handler.
        /// </summary>
        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (DeviceModel oldDevice in e.OldItems)
                {
                    if (oldDevice != null)
                    {
                        oldDevice.PropertyChanged -= Device_PropertyChanged;
                    }
                }
            }

            if (e.NewItems != null)
            {
                foreach (DeviceModel newDevice in e.NewItems)
                {
                    if (newDevice != null)
                    {
                        newDevice.PropertyChanged += Device_PropertyChanged;
                    }
                }
            }

            UpdateLookingState();
        }

        private void Device_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An empty or null property name means that all properties changed, so it is treated
            // like a change to the two properties the looking state depends on.
            if (string.IsNullOrEmpty(e.PropertyName) ||
                e.PropertyName == "ChannelIsActive" ||
                e.PropertyName == "DisplayChannel")
            {
                UpdateLookingState();
            }
        }

        /// <summary>
        /// In suite mode both flags are cleared. Otherwise, an empty list sets LookingForDevices
        /// and leaves LookingForSensors unchanged. For example, three rows that are all inactive
        /// give LookingForDevices false and LookingForSensors true, and a single active row gives
        /// false for both.
        /// </summary>
        private void UpdateLookingState()
        {
            if (LoadedFromSuite)
            {
                LookingForDevices = false;
                LookingForSensors = false;
                return;
            }

            var devices = Devices;
            LookingForDevices = devices.Count == 0;

            if (LookingForDevices)
            {
                return;
            }

            LookingForSensors = devices.All(d => !d.ChannelIsActive);
        }

        private void DisplayStatus()
        {
            int devicesC = Devices.Select(d => d.DeviceSerial).Distinct().Count();
            int totalChannels = Devices.Count();
            int totalDevicesWithSensor = Devices.Select(d => d.ChannelIsActive).Distinct().Count();
                        
            if (totalChannels == 0)
            {
                string.Format("Connected to: {0} devices - but no active sensors", devicesC);
            }
            if (devicesC > 0 && totalDevicesWithSensor == 0) {
                string.Format("Connected to: {0} devices - but no active sensors", devicesC);
            }
        }

        public Brush DeviceStatusColor
        {
            get
            {
                return deviceStatusColor;
            }
            set
            {
                deviceStatusColor = value;
                RaisePropertyChanged("DeviceStatusColor");
            }
        }

        public System.Windows.Visibility SettingsControlVisibility
        {
            get
            {
                return settingsVisibility;
            }
            set
            {
                settingsVisibility = value;
                RaisePropertyChanged("SettingsControlVisibility");
            }
        }

        /// <summary>
        /// Returns early when the settings panel is already the one shown, so repeated selections
        /// raise no further visibility notifications.
        /// </summary>
        private void ShowDeviceSettingsClick()
        {

            if (deviceControlVisibility == System.Windows.Visibility.Collapsed &&
                settingsVisibility == System.Windows.Visibility.Visible)
            {
                return;
            }
            DeviceControlVisibility = System.Windows.Visibility.Collapsed;
            SettingsControlVisibility = System.Windows.Visibility.Visible;
        }
        public System.Windows.Visibility DeviceControlVisibility
        {
            get
            {
                return deviceControlVisibility;
            }
            set
            {
                deviceControlVisibility = value;
                RaisePropertyChanged("DeviceControlVisibility");
            }
        }





        /// <summary>
        /// The first check compares references, because ISensor is an interface, so only selecting
        /// the very same instance again is ignored. The sensor is stored as selected before
        /// SetSelectedBriteZaDevice runs, so a sensor that method skips still counts as selected. A
        /// null argument returns early only while nothing is selected; otherwise GetType throws.
        /// </summary>
        public void SetSelectedBriteZa(ISensor _selectedIsensor)
        {
            Log.Debug("SetSelectedBriteZa 1");
            if (selectedIsensor == _selectedIsensor) return;
            Log.Debug("SetSelectedBriteZa 2");
            // An exact type match is required, so types derived from SwBriteZaMmmSensor are
            // ignored.
            if (_selectedIsensor.GetType() != typeof(SwBriteZaMmmSensor)) return;
            Log.Debug("SetSelectedBriteZa 3");
            UpdateToSensor = false;

            selectedIsensor = _selectedIsensor;
            var ChannelNumber = _selectedIsensor.ChannelNumber;
            var DeviceSerial = (_selectedIsensor as SwBriteZaMmmSensor).DeviceSerial?.ToString();
            Log.Debug("SetSelectedBriteZa 4");
            SetSelectedBriteZaDevice(_selectedIsensor);
            

            Log.Debug("SetSelectedBriteZa 5");
            ShowDeviceSettingsClick();
            Log.Debug("SetSelectedBriteZa 6");
            UpdateToSensor = true;

            if (LoadedFromSuite)
            {
                Log.Debug("Loaded suite");
            }
            else
            {
                Log.Debug("Not loaded suite");
            }
        }

        /// <summary>
        /// Marks every row update as a batch with UpdateToSensor and then switches the view to the
        /// settings panel.
        /// </summary>
        public void SelectedDeviceSensor(int channel, string _serial)
        {
            UpdateToSensor = false;
            SetSelectedDevice(channel, _serial);
            ShowDeviceSettingsClick();
            UpdateToSensor = true;
        }
        public void SetSelectedDevice(int channel, string _serial)
        {
            
        }

        /// <summary>
        /// Resolution order: a parsed commonBriteZaType other than NotDefined wins. Otherwise any
        /// optode hint gives Optode. For example, ("Pressure", null, 0) gives Pressure, (null, "X",
        /// 0) gives Optode, ("NotDefined", "", 2) gives Optode and (null, " ", 0) gives NotDefined.
        /// Enum.TryParse here is case-sensitive and also accepts numeric strings.
        /// </summary>
        public static Suite.Device.Enums.BriteZaCommonSettingSensorType ResolveCommonSensorType(string commonBriteZaType, string optodeType, int eepromOpticalCount)
        {
            if (Enum.TryParse<Suite.Device.Enums.BriteZaCommonSettingSensorType>(commonBriteZaType, out var resolved) && resolved != Suite.Device.Enums.BriteZaCommonSettingSensorType.not_present)
            {
                return resolved;
            }
            if (!string.IsNullOrWhiteSpace(optodeType) || eepromOpticalCount > 0)
            {
                return Suite.Device.Enums.BriteZaCommonSettingSensorType.optode;
            }
            return Suite.Device.Enums.BriteZaCommonSettingSensorType.not_present;
        }

        /// <summary>
        /// Builds one row from the selected sensor and replaces the whole list with it. Solubility
        /// sensors are always skipped, and Air sensors are skipped outside suite mode. Apart from
        /// Air, a sensor needs a field or factory calibration. For example, an Air sensor in suite
        /// mode with no calibration passes both checks.
        /// </summary>
        public void SetSelectedBriteZaDevice(ISensor sensor)
        {
            if (sensor.GetType() != typeof(SwBriteZaMmmSensor))
            {
                return;
            }
            
            if ((sensor as SwBriteZaMmmSensor).SubType == SensorType.Air && LoadedFromSuite == false
                || (sensor as SwBriteZaMmmSensor).SubType == SensorType.Solubility)  return;

            if ((sensor as SwBriteZaMmmSensor).FieldCalibration == null && (sensor as SwBriteZaMmmSensor).FactoryCalibration == null &&
                (sensor as SwBriteZaMmmSensor).SubType != SensorType.Air) return;

            try
            {
                // The row is filled completely before Devices is cleared, so an exception thrown
                // while mapping is logged below and leaves the current list unchanged.
                var dm = new DeviceModel();
                dm.UpdateToSensor = false;                                
                dm.LoadedFromSuite = true;
                dm.ChannelNumber = (sensor as BriteZaMmmSensor).ChannelNumber;

                dm.ChannelIsActive = (sensor as BriteZaMmmSensor).IsActive;

                dm.SensorType = (sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType;
                dm.DeviceName = (sensor as BriteZaMmmSensor).Name;
                dm.DeviceSerial = (sensor as BriteZaMmmSensor).DeviceSerial;
                dm.CalibrationType = (sensor as SwBriteZaMmmSensor).CalibrationType;
                dm.Type = (sensor as SwBriteZaMmmSensor).Type;
                // A missing sensor serial is stored as the string "-1", and DeviceSensorSerial is
                // then left unset.
                dm.SensorSerial = (sensor as BriteZaMmmSensor).SensorSerial == null ? "-1" : (sensor as BriteZaMmmSensor).SensorSerial.ToString();
                dm.DisplayOptionsInLoadedExperiment = true;
                var se = propertiesHelper.GetSensorPropertiesFitting((sensor as BriteZaMmmSensor).SensorFittingId).Description;
                // A description of a single space adds no suffix; any other description, such as
                // "Foo", adds " - Foo" to the serial shown.
                string sensorFitting = se == " " ? "" : " - " + se;                
                if ((sensor as BriteZaMmmSensor).SensorSerial != null)
                {
                    dm.DeviceSensorSerial = (sensor as BriteZaMmmSensor).SensorSerial.ToString() + sensorFitting;
                }
                
                dm.Polarisation = (int)(sensor as BriteZaMmmSensor).Polarisation;
                dm.PreAmpRange = (int)(sensor as SwBriteZaMmmSensor).PreAmp - 1;
                dm.ANumberFactory = (sensor as BriteZaMmmSensor).ANumberFactory;
                dm.ANumber = (sensor as BriteZaMmmSensor).ANumber;
                dm.Offset = (sensor as SwBriteZaMmmSensor).Offset;                
                dm.IsStoxSensor = (sensor as BriteZaMmmSensor).CanStox;
                dm.UseStox = (sensor as BriteZaMmmSensor).StoxIsActive;
                dm.StoxOnTime = (sensor as BriteZaMmmSensor).StoxOnTimeSeconds;
                dm.StoxOffTime = (sensor as BriteZaMmmSensor).StoxOffTimeSeconds;

                // The same dispatcher rule as in onDeviceChanged applies here: off the UI thread
                // these two flags may be set after the row is already in Devices.
                DispatcherHelper.CheckBeginInvokeOnUI(() => { dm.UseTemperatureCompensation = (sensor as BriteZaMmmSensor).UseTemperatureCompensation; dm.UseTemperatureCompensationSolubility = (sensor as BriteZaMmmSensor).UseTemperatureCompensationSolubility; });                
                dm.Salinity = (int)(sensor as SwBriteZaMmmSensor).Salinity;

                dm.BriteZaChannelType = (BriteZaChannel)(sensor as BriteZaMmmSensor).channelType;
                dm.DisplayChannelConfig = true;
                dm.SettingsDisplayMode = true;

                //Analog output
                dm.UseAnalogOut = (sensor as BriteZaMmmSensor).UseAnalogOut;
                dm.UseAnalogOutCalibrated = (sensor as BriteZaMmmSensor).UseAnalogOutCalibrated;
                dm.AnalogOutputOffset = (sensor as BriteZaMmmSensor).AnalogOutOffset;
                dm.AnalogOutputSlope = (sensor as BriteZaMmmSensor).AnalogOutSlope;
                dm.AnalogOutputPressureCal = (sensor as BriteZaMmmSensor).AnalogOutPressureCal;
                dm.AnalogOutputTemperatureCal = (sensor as BriteZaMmmSensor).AnalogOutTemperatureCal;

                dm.UpdateToSensor = true;

                // Clear and Add leave exactly one row. The row was created with LoadedFromSuite
                // true, so it matches suite mode even though the LoadedFromSuite setter never saw
                // it.
                Devices.Clear();
                
                Devices.Add(dm);
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Same mapping as SetSelectedBriteZaDevice, but without the calibration check and with
        /// DisplayOptionsInLoadedExperiment false.
        /// </summary>
        public void SetSelectedBriteZaDeviceLoaded(ISensor sensor)
        {
            if (sensor.GetType() != typeof(SwBriteZaMmmSensor)) return;
            if ((sensor as SwBriteZaMmmSensor).SubType == SensorType.Air && LoadedFromSuite == false
                || (sensor as SwBriteZaMmmSensor).SubType == SensorType.Solubility) return;

            try
            {
                var dm = new DeviceModel();


                // This is the only flag whose value differs from SetSelectedBriteZaDevice; the
                // type, Air and Solubility filters and the single-row replacement are the same.
                dm.DisplayOptionsInLoadedExperiment = false;
                dm.UpdateToSensor = false;                
                dm.LoadedFromSuite = true;
                dm.ChannelNumber = (sensor as BriteZaMmmSensor).ChannelNumber;

                dm.ChannelIsActive = (sensor as BriteZaMmmSensor).IsActive;

                dm.SensorType = (sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType;
                dm.DeviceName = (sensor as BriteZaMmmSensor).Name;
                dm.DeviceSerial = (sensor as BriteZaMmmSensor).DeviceSerial;
                dm.CalibrationType = (sensor as SwBriteZaMmmSensor).CalibrationType;
                dm.Type = (sensor as SwBriteZaMmmSensor).Type;
                dm.SensorSerial = (sensor as BriteZaMmmSensor).SensorSerial == null ? "-1" : (sensor as BriteZaMmmSensor).SensorSerial.ToString();
                var se = propertiesHelper.GetSensorPropertiesFitting((sensor as BriteZaMmmSensor).SensorFittingId).Description;
                string sensorFitting = se == " " ? "" : " - " + se;                

                if ((sensor as BriteZaMmmSensor).SensorSerial != null)
                {
                    dm.DeviceSensorSerial = (sensor as BriteZaMmmSensor).SensorSerial.ToString() + sensorFitting;
                }
                
                dm.Polarisation = (int)(sensor as BriteZaMmmSensor).Polarisation;
                dm.PreAmpRange = (int)(sensor as SwBriteZaMmmSensor).PreAmp - 1;
                dm.ANumberFactory = (sensor as BriteZaMmmSensor).ANumberFactory;
                dm.ANumber = (sensor as BriteZaMmmSensor).ANumber;
                dm.Offset = (sensor as SwBriteZaMmmSensor).Offset;                
                
                dm.IsStoxSensor = (sensor as BriteZaMmmSensor).CanStox;
                dm.UseStox = (sensor as BriteZaMmmSensor).StoxIsActive;
                dm.StoxOnTime = (sensor as BriteZaMmmSensor).StoxOnTimeSeconds;
                dm.StoxOffTime = (sensor as BriteZaMmmSensor).StoxOffTimeSeconds;

                DispatcherHelper.CheckBeginInvokeOnUI(() => { dm.UseTemperatureCompensation = (sensor as BriteZaMmmSensor).UseTemperatureCompensation; dm.UseTemperatureCompensationSolubility = (sensor as BriteZaMmmSensor).UseTemperatureCompensationSolubility; });                
                dm.Salinity = (int)(sensor as SwBriteZaMmmSensor).Salinity;

                dm.BriteZaChannelType = (BriteZaChannel)(sensor as BriteZaMmmSensor).channelType;
                dm.DisplayChannelConfig = true;
                dm.SettingsDisplayMode = true;

                //Analog output
                dm.UseAnalogOut = (sensor as BriteZaMmmSensor).UseAnalogOut;
                dm.UseAnalogOutCalibrated = (sensor as BriteZaMmmSensor).UseAnalogOutCalibrated;
                dm.AnalogOutputOffset = (sensor as BriteZaMmmSensor).AnalogOutOffset;
                dm.AnalogOutputSlope = (sensor as BriteZaMmmSensor).AnalogOutSlope;
                dm.AnalogOutputPressureCal = (sensor as BriteZaMmmSensor).AnalogOutPressureCal;
                dm.AnalogOutputTemperatureCal = (sensor as BriteZaMmmSensor).AnalogOutTemperatureCal;

                dm.UpdateToSensor = true;

                // As in SetSelectedBriteZaDevice, any mapping exception happens before this point,
                // so the previous list survives a failed load.
                Devices.Clear();
                Devices.Add(dm);
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
            }
        }

        /// <summary>
        /// Only hides the settings of every row; no rows are removed and selectedIsensor is kept,
        /// so SetSelectedBriteZa still ignores the same sensor when it is selected again.
        /// </summary>
        public void UnSetSelectedDevice()
        {
            foreach (var d in Devices)
            {
                d.SettingsDisplayMode = false;
                d.DisplayChannelConfig = false;
            }
        }

        /// <summary>
        /// Parses a "channel|serial" tag. For example, "2|1234" gives channel 2 and serial "1234",
        /// and any further segments are ignored. A tag without '|' throws IndexOutOfRangeException
        /// and a non-numeric channel throws FormatException; neither is caught here.
        /// </summary>
        public void SetSelectedDevice(string channelTag)
        {
            var strs = channelTag.Split('|');
            var chanCount = int.Parse(strs[0]);
            var _serial = strs[1];
            

            foreach (var dev in Devices)
            {
                dev.SettingsDisplayMode = true;
            }
            UpdateToSensor = false;
            SetSelectedDevice(chanCount, _serial);
            UpdateToSensor = true;
        }



        /// <summary>
        /// Looks up the enum member by its name and returns the text of its DescriptionAttribute. A
        /// value that maps to no single named member, or a member without the attribute, falls back
        /// to ToString.
        /// </summary>
        public static string GetDescription(System.Enum value)
        {
            var fi = value.GetType().GetMember(value.ToString()).FirstOrDefault();
            var a = fi == null ? null : (DescriptionAttribute)fi.GetCustomAttributes(typeof(DescriptionAttribute), false).FirstOrDefault();
            // return attribute description if found, otherwise return enum item name as string
            return a == null ? value.ToString() : a.Description;
        }

        /// <summary>
        /// The notifier used by every property setter in this class.
        /// </summary>
        void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion


        #region UAM Callback wrapper
        #region Events

        /// <summary>
        /// Rebuilds the list from a full device report and does nothing when the report is null.
        /// Existing rows with the same serial and channel are reused, so bindings on them survive,
        /// while rows missing from the report are dropped because only newDevices is assigned at
        /// the end. If an exception occurs, Devices is not replaced, but reused rows may already
        /// hold partial updates with UpdateToSensor false.
        /// </summary>
        public void SetDeviceObjects(List<BritezaDeviceObj> devicesUAM)
        {
            if (devicesUAM != null)
            {
                ObservableCollection<DeviceModel> newDevices = new ObservableCollection<DeviceModel>();

                foreach (DeviceModel dm in Devices)
                {
                    var exist = devicesUAM.Any(d => d.serial == dm.DeviceSerial);
                }
                try
                {
                    foreach (BritezaDeviceObj uam in devicesUAM)
                    {
                        foreach (DeviceSensor sensor in uam.sensors)
                        {
                            DeviceModel dm;
                            
                            if (Devices.Any(d => d.DeviceSerial == uam.serial &&
                                                 d.ChannelNumber == sensor.sensorChannelNumber))
                            {
                                dm = Devices.First(d => d.DeviceSerial == uam.serial &&
                                                        d.ChannelNumber == sensor.sensorChannelNumber);
                                dm.IsNew = false;
                            }
                            else
                            {
                                // New rows get the current DataService and are marked IsNew, while
                                // reused rows keep the service they were created with.
                                dm = new DeviceModel(_dataService: dataService);
                                dm.IsNew = true;
                            }


                            dm.UpdateToSensor = false;
                            dm.SensorSize = sensor.SensorSize;
                            dm.SensorFitting = sensor.SensorFitting;
                            dm.ChannelIsActive = sensor.IsActive;
                            dm.Offset = sensor.Offset;                            
                            dm.UseAnalogOut = sensor.AnalogOut;
                            dm.UseAnalogOutCalibrated = sensor.AnalogOutCalibrated;
                            dm.AnalogOutputOffset = sensor.AnalogOutOffset;
                            dm.AnalogOutputSlope = sensor.AnalogOutSlope;
                            dm.AnalogOutputPressureCal = sensor.AnalogOutPressureCal;
                            dm.AnalogOutputTemperatureCal = sensor.AnalogOutTemperatureCal;

                            dm.DeviceSensorSerial = sensor.sensorSerial;
                            // A fitting code of 0 gives an empty label, and any other value gives
                            // "Customized".
                            dm.DeviceSensorFitting = sensor.SensorFitting == 0 ? "" : "Customized";                            
                            dm.UseTemperatureCompensation = sensor.UseTemperatureCompensation;
                            // This composed name is later changed by the STOX rename and replaced
                            // with the plain sensor name for optode and temperature rows.
                            dm.DeviceName = sensor.Name + " - " + propertiesHelper.GetSensorPropertiesSize(sensor.SensorSize).Description;
                            dm.DeviceSerial = uam.serial;
                            dm.SensorSerial = sensor.sensorSerial;
                            BriteZaType deviceBriteZaType;
                            // If parsing fails, deviceBriteZaType keeps the default value of
                            // BriteZaType, and its description is still used.
                            Enum.TryParse(uam.devicetype, out deviceBriteZaType);
                            var deviceTypeDescriptoin = GetDescription(deviceBriteZaType);
                            // For example, description "D" and serial 42 give "D BriteZa (#42)".
                            dm.DeviceParentName = string.Format("{0} BriteZa (#{1})", deviceTypeDescriptoin, uam.serial);

                            // STOX data is used only when exactly four settings are present: index
                            // 3 equal to 1 switches STOX on, index 1 is the on time and index 2 is
                            // the off time; index 0 is not read. Otherwise STOX is switched off,
                            // and a reused row keeps its earlier on and off times.
                            if (sensor.StoxSettings != null && sensor.StoxSettings.Length == 4)
                            {
                                var DeviceNameSuffix = EnumHelper.GetEnumDescription(SensorType.STOX);
                                var newDevicename = dm.DeviceName.Replace("STOX Reference", DeviceNameSuffix);

                                dm.DeviceName = newDevicename;                                
                                dm.IsStoxSensor = true;
                                dm.UseStox = sensor.StoxSettings[3] == 1;
                                dm.StoxOnTime = sensor.StoxSettings[1];
                                dm.StoxOffTime = sensor.StoxSettings[2];
                            }
                            else
                            {
                                dm.IsStoxSensor = false;
                                dm.UseStox = false;
                            }

                            BriteZaCommonSettingSensorType sensorType;
                            // A null EepromOptical list counts as zero entries, so only the optode
                            // type string can then give an optode classification.
                            sensorType = ResolveCommonSensorType(sensor.commonBriteZaType, sensor.OptodeType, sensor.EepromOptical?.Count ?? 0);
                            // When the result is not_present, SensorType is left alone: a new row
                            // keeps its default value and a reused row keeps the type it already
                            // had.
                            if (sensorType != BriteZaCommonSettingSensorType.not_present)
                            {
                                dm.SensorType = sensorType;
                                // The warning fires only when the type came from optode data
                                // rather than from commonBriteZaType itself.
                                if (!Enum.TryParse<BriteZaCommonSettingSensorType>(sensor.commonBriteZaType, out var parsedCommonType) || parsedCommonType == BriteZaCommonSettingSensorType.not_present)
                                {
                                    Log.Warn($"commonBriteZaType '{sensor.commonBriteZaType}' unparseable for device {uam.serial} ch{sensor.sensorChannelNumber}; classified as {sensorType} from optode data (OptodeType='{sensor.OptodeType}')");
                                }
                            }
                            else
                            {
                                Log.Warn($"commonBriteZaType '{sensor.commonBriteZaType}' unparseable for device {uam.serial} ch{sensor.sensorChannelNumber}; SensorType left as {dm.SensorType}");
                            }
                            dm.BriteZaChannelType = (BriteZaChannel)sensor.channeltype;

                            String unit = "";
                            // The channel is assigned late, but it equals the value used for
                            // matching above, so a reused row keeps the same key.
                            dm.ChannelNumber = sensor.sensorChannelNumber;



                            // Optode rows drop the size suffix and any STOX rename in favour of
                            // the raw sensor name. OptodeType changes only when the string parses,
                            // so otherwise a reused row keeps its old value.
                            if (dm.SensorType == BriteZaCommonSettingSensorType.optode)
                            {

                                dm.DeviceName = sensor.Name;
                                if (Enum.TryParse(sensor.OptodeType, out BriteZaOptodeSensorTypes _optodeType))
                                {
                                    dm.OptodeType = _optodeType;
                                }

                            }
                            // Temperature rows replace the word "Temperature" in the name with the
                            // description of the temperature type. If that type does not parse,
                            // the replacement uses the row's earlier or default TemperatureType.
                            if (dm.SensorType == BriteZaCommonSettingSensorType.temperature)
                            {
                                dm.DeviceName = sensor.Name;
                                if (Enum.TryParse(sensor.TemperatureType, out BriteZaTemperatureSensorTypes _temperatureType))
                                {
                                    dm.TemperatureType = _temperatureType;
                                }
                                dm.DeviceName = dm.DeviceName.Replace("Temperature", EnumHelper<BriteZaTemperatureSensorTypes>.GetEnumDescription(dm.TemperatureType));
                                if (Enum.TryParse(sensor.CalibrationType, out CalibrationType _calibrationType))
                                {
                                    dm.CalibrationType = _calibrationType;
                                }

                            }

                            var s = dm.SensorType;
                            if (dm.SensorType == BriteZaCommonSettingSensorType.electrochemical)
                            {
                                unit = "mV";
                            }

                            // Without a raw unit, the unit follows the sensor type: optode gives
                            // d_phi, electrochemical and pressure give MilliVolt, and temperature
                            // gives kOhm except for TP_Sensor, which gives MilliVolt. Any other
                            // type leaves the unit empty.
                            if (sensor.RawUnit == null)
                            {
                                if (dm.SensorType == BriteZaCommonSettingSensorType.optode)
                                {
                                    unit = EnumHelper<SensorUnit>.GetEnumDescription(SensorUnit.d_phi.ToString());
                                }

                                if (dm.SensorType == BriteZaCommonSettingSensorType.electrochemical)
                                {
                                    unit = EnumHelper<SensorUnit>.GetEnumDescription(SensorUnit.MilliVolt.ToString());
                                }
                                
                                if (dm.SensorType == BriteZaCommonSettingSensorType.temperature)
                                {
                                    if (dm.TemperatureType == BriteZaTemperatureSensorTypes.Temp_BriteZa)
                                        unit = EnumHelper<SensorUnit>.GetEnumDescription(SensorUnit.kOhm.ToString());
                                    else if(dm.TemperatureType == BriteZaTemperatureSensorTypes.TP_Sensor)
                                        unit = EnumHelper<SensorUnit>.GetEnumDescription(SensorUnit.MilliVolt.ToString());
                                    else
                                        unit = EnumHelper<SensorUnit>.GetEnumDescription(SensorUnit.kOhm.ToString());
                                }
                                if (dm.SensorType == BriteZaCommonSettingSensorType.pressure)
                                {
                                    unit = EnumHelper<SensorUnit>.GetEnumDescription(SensorUnit.MilliVolt.ToString());
                                }
                            }
                            else
                            {
                                // With a raw unit, the two known temperature types override it
                                // with their fixed units; every other case shows the description
                                // of the raw unit.
                                if(dm.SensorType == BriteZaCommonSettingSensorType.temperature && dm.TemperatureType == BriteZaTemperatureSensorTypes.TP_Sensor)
                                {
                                    unit = EnumHelper<SensorUnit>.GetEnumDescription(SensorUnit.MilliVolt.ToString());
                                }
                                else if(dm.SensorType == BriteZaCommonSettingSensorType.temperature && dm.TemperatureType == BriteZaTemperatureSensorTypes.Temp_BriteZa)
                                {
                                    unit = EnumHelper<SensorUnit>.GetEnumDescription(SensorUnit.kOhm.ToString());
                                }
                                else
                                {
                                    unit = EnumHelper<SensorUnit>.GetEnumDescription(sensor.RawUnit.ToString());
                                }                                                                                              
                            }


                            dm.DeviceValueUnit = unit;

                            dm.Polarisation = sensor.Polarisation;
                            dm.PreAmpRange = (int)sensor.PreAmp - 1;

                            dm.UpdateToSensor = true;

                            // && binds tighter than ||, so a row is kept when its lower-cased name
                            // contains neither "pressure" nor "stox (", or whenever
                            // DisplayPressureChannel is set. For example, "Pressure 1" is kept
                            // only when the marker file exists.
                            if (!dm.DeviceName.ToLower().Contains("pressure") && !dm.DeviceName.ToLower().Contains("stox (") || DisplayPressureChannel)
                            {
                                newDevices.Add(dm);
                            }
                        }
                    }

                    // Going through the setter moves the watchers to the new collection and
                    // recalculates the looking state in a single step.
                    Devices = newDevices;
                }
                catch (Exception ex)
                {
                    Log.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// Every measurement callback restarts the reconnect countdown first, so a steady stream of
        /// data keeps the current connection. Matching uses the sensor's own device serial and
        /// channel, and every matching row is updated.
        /// </summary>
        private void BriteZaListDuplexCallback_DeviceMeasurementEvent(object sender, DeviceMeasurementEventArgs e)
        {
            ResetConnectionTimer();
            List<BritezaDeviceObj> _devices = e.devices;
            DateTime _ts = e.Timestamp;

            IsConnectedToService = true;

            foreach (var dvc in _devices)
            {
                foreach (var threeSensors in dvc.sensors)
                {
                    if (Devices != null)
                    {
                        foreach (var d in Devices)
                        {
                            if (threeSensors.deviceSerial == d.DeviceSerial && threeSensors.sensorChannelNumber == d.ChannelNumber)
                            {
                                d.DeviceValue = threeSensors.LatestValue;
                                // Assigning only when the value differs avoids a change event that
                                // would run UpdateLookingState again for nothing.
                                if (d.ChannelIsActive != threeSensors.IsActive)
                                {
                                    d.ChannelIsActive = threeSensors.IsActive;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void updateDevice(List<BritezaDeviceObj> _devices, int channel)
        {
            var _device = _devices.ElementAt(0);

            if (_devices.Count() <= 0)
            {
                Log.Info(string.Format("Dashboard Consumer: Devices update needed"));

                DeviceContract deviceContract = dataService?.GetDevices();

                ParseDevices(deviceContract);
            }
        }

        /// <summary>
        /// Even a null contract counts as a sign of life: the timer is restarted and
        /// IsConnectedToService is set before the null check. Only the full Devices list is passed
        /// on to SetDeviceObjects.
        /// </summary>
        private void ParseDevices(DeviceContract _dContract)
        {
            try
            {
                ResetConnectionTimer();

                Log.Debug("Trace: 600: BriteZa Received devices");
                IsConnectedToService = true;
                DeviceContract devCon = _dContract;
                if (devCon != null)
                {
                    List<BritezaDeviceObj> addedDevices = devCon.AddedDevices;
                    List<BritezaDeviceObj> removedDevices = devCon.RemovedDevices;
                    List<BritezaDeviceObj> devicesUAM = devCon.Devices;

                    SetDeviceObjects(devicesUAM);                    
                }
            }
            catch (Exception exc)
            {
                Log.Error("ParseDevices ex: " + exc.ToString());
            }
        }

        /// <summary>
        /// Device-list callbacks with a null contract are ignored, and any exception from parsing
        /// is logged here rather than passed back to the service callback.
        /// </summary>
        private void BriteZaListDuplexCallback_DevicesServiceCallbackEvent(object sender, UpdatedDevicesEventArgs e)
        {
            try
            {
                Log.Info("Dashboard: BriteZaListDuplexCallback_DevicesServiceCallbackEvent");

                DeviceContract _dContract = e.device_contract;
                if (_dContract != null)
                {
                    ParseDevices(_dContract);
                }
            }
            catch (Exception exc)
            {
                Log.Error("BriteZaListDuplexCallback_DevicesServiceCallbackEvent ex: " + exc.ToString());
            }

        }
        #endregion



        #endregion
    }
}
