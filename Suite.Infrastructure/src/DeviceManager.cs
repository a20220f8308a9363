/*
 * Discovers, connects and tracks data-acquisition and motor devices, either by a full scan or by
 * reopening only the device kinds recorded in a saved session file. DeviceManager starts each scan
 * on a BackgroundWorker and hands the work to DevicesEnumerator, which walks a list of per-type
 * enumerators, numbers every sensor across all devices and gathers issue text. When a scan ends,
 * the completion handler clears IsScanning, asks WPF to re-query commands and raises change
 * events. It also shows an alert through the captured dispatcher when issues were recorded, and
 * after DAQ scans it rewrites session.xml. LoadSession runs in the constructor, so a readable
 * session file steers only the first ScanAllDevices call. ExperimentSettings is a plain data
 * holder whose Type changes how multimeters are configured during a scan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Linq;
using Ninject;
using Suite.Device;
using Suite.Device.Detail;
using Suite.Device.Enums;
using Suite.Foundation;
using Suite.Infrastructure.Events;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Messages;

using log4net;

using Suite.Infrastructure;
using System.IO;

using Suite.Device.Motor.Interface;
using Suite.Infrastructure.Services;

using Telerik.Windows.Controls;

using Suite.Infrastructure.Enums;
using static Suite.Infrastructure.Events.EventHandlers;
using static Suite.Infrastructure.Events.InfrastructureEvents;

using Suite.Infrastructure.Interfaces;

using Suite.Device.Interfaces;
using Suite.Device.Motor;
using Suite.Device.BriteZa.BriteZaDevice;
namespace Suite.Infrastructure
{
    /// <summary>
    /// Holds the current DAQ device list in _instDaqDevices, which stays null until a DAQ or
    /// session scan has completed; DevicesFound, CurrentDevices and SaveSession all read that
    /// field.
    /// </summary>
    class DeviceManager : IDeviceManager
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public IEnumerable<IMotorDevice> MotorDevices { get; set; }

        /// <summary>
        /// Lives under the machine-wide common application data folder, so every user on the
        /// machine reads and overwrites the same session file.
        /// </summary>
        public static readonly string SessionFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Cyveto", "SensorTrace Suite", "session.xml");

        /// <summary>
        /// Set only when LoadSession parses the file, and cleared by the first ScanAllDevices call,
        /// so at most one scan uses the saved session.
        /// </summary>
        private bool LoadPreviousDeviceSession;
        private IEnumerable<XElement> session_devices;
        /// <summary>
        /// Parsed session document; InstantiateSessionDevices reads device names from it on the
        /// worker thread.
        /// </summary>
        private XDocument sessionxml;

        /// <summary>
        /// Background IO is stopped before each DAQ device is disconnected. Motors are disconnected
        /// only when MotorDevices holds an IList, as the List set in the constructor does.
        /// </summary>
        public void DisconnectDevices()
        {
            if (_instDaqDevices != null)
            {
                foreach (var devices in _instDaqDevices)
                {
                    devices.StopIOBackground();
                    devices.Disconnect();
                }
            }
            var motor = MotorDevices as IList<IMotorDevice>;
            if (motor == null) return;
            foreach (var device in motor)
            {
                device.Disconnect();
            }
        }

        /// <summary>
        /// Returns 0 while no scan has completed, because _instDaqDevices is still null.
        /// </summary>
        public int DevicesFound()
        {
            return _instDaqDevices?.Count() ?? 0;
        }

        /// <summary>
        /// ExperimentSensors casts this value to IList&lt;AppDaqDevice&gt;, so anything assigned
        /// here must be a list.
        /// </summary>
        public IEnumerable<AppDaqDevice> ExperimentDaqDevices { get; set; } = new List<AppDaqDevice>();
        /// <summary>
        /// Used by the DAQ-only and motor-only scans; the full and session scans pass the shorter
        /// FIRST_FIELD_MULTIMETER_SCAN_TIMEOUT of 500 instead.
        /// </summary>
        public int FieldMultimeterScanTimeout { get; } = 3000;

        /// <summary>
        /// Dispatcher.CurrentDispatcher belongs to the calling thread, so the instance must be
        /// built on the UI thread for the later alerts to be marshalled there. LoadSession runs
        /// last, after the helpers exist.
        /// </summary>
        public DeviceManager(IInfrastructureService service)
        {
            MotorDevices = new List<IMotorDevice>();
            DevicesEnumerator = new DevicesEnumerator(service);
            MotorsHelper = new MotorsHelper(service);
            _service = service;
            _mainDispatcher = Dispatcher.CurrentDispatcher;
            LoadSession();
        }

        public void LoadSession()
        {
            // With no file, or with one under 104 bytes, nothing is loaded and the flag stays
            // false, so ScanAllDevices does a full scan.
            if (File.Exists(SessionFilePath))
            {
                // Session file must be more than min size: CRLF, header and 2 devices, 1 with a Sensor.
                if (new FileInfo(SessionFilePath).Length < 104) return;
                // The load sits inside the try below, so a malformed file is logged and no
                // previous session is used.
                try
                {
                    sessionxml = XDocument.Load(SessionFilePath);
                    if (sessionxml != null)
                    {
                        // Descendants matches device elements at any depth.
                        // InstantiateSessionDevices uses the exact session/devices/device path
                        // instead.
                        var devices = sessionxml.Descendants("device");
                        session_devices = devices;
                        LoadPreviousDeviceSession = true;
                    }
                }
                catch (Exception e)
                {
                    Log.Error($"Attempt to parse session.xml failed: {e}");
                }
            }
        }

        /// <summary>
        /// Overwrites session.xml with one device element per current DAQ device, each holding id,
        /// port, name and an empty description, under a version of "0". It needs a completed scan,
        /// because ToList on a null _instDaqDevices throws.
        /// </summary>
        public void SaveSession()
        {
            var daq_devices = _instDaqDevices.ToList();
            // Builds the session/devices/device/name layout that InstantiateSessionDevices reads
            // back on the next start.
            var xDevices = new XElement("devices",
                daq_devices.ConvertAll(device => new XElement("device",
                    new XElement("id", device.Id),
                    new XElement("port", device.ConnectionPort),
                    new XElement("name", device.Name),
                    new XElement("description", ""))));
            var xSession = new XElement("session",
                new XElement("version", "0"), xDevices);

            var save_document = new XDocument(new XDeclaration("1.0", "utf-8", null), xSession);
            save_document.Save(SessionFilePath);
        }

        /// <summary>
        /// This method is expected to block and takes very long time to complete its job.
        /// The method will therefore run in a background worker.
        /// </summary>
        public void ScanDaqDevices()
        {
            // A BackgroundWorker started from the UI thread raises RunWorkerCompleted on that
            // thread, so the completion handler can touch commands and raise events there.
            var worker = new BackgroundWorker();
            worker.DoWork += StartScanningDAQDevices;
            worker.RunWorkerCompleted += CompletedScanningDAQDevices;
            worker.RunWorkerAsync();
        }

        public void AddManualMotor(MotorAxis axis)
        {
            // Subscribers get the helper's whole motor collection, not just the motor that was
            // added.
            MotorsHelper.AddMotor(axis);
            MotorDevicesChanged?.Invoke(this, new DevicesChangedEventArgs { Devices = MotorsHelper.Motors });
        }

        public void RemoveManualMotor(MotorAxis motorAxis)
        {
            // Picks the first motor on the given axis; if several motors share that axis, only
            // that one is removed.
            var motor = MotorsHelper.Motors.FirstOrDefault(x => x.Axis == motorAxis);
            MotorsHelper.RemoveMotor(motor);
            MotorDevicesChanged?.Invoke(this, new DevicesChangedEventArgs { Devices = MotorsHelper.Motors });
        }

        /// <summary>
        /// This method is expected to block and takes very long time to complete its job.
        /// The method will therefore run in a background worker.
        /// </summary>
        public void ScanAllDevices()
        {
            // The flag is cleared before the worker starts, so every later call takes the
            // full-scan branch, even if the session instantiation found nothing.
            if (LoadPreviousDeviceSession)
            {
                LoadPreviousDeviceSession = false;
                var worker = new BackgroundWorker();
                worker.DoWork += InstantiateSessionDevices;
                worker.ProgressChanged += InstantiateWorker_ProgressChanged;
                worker.RunWorkerCompleted += CompletedScanningAllDevices;
                worker.RunWorkerAsync();
            }
            else
            {
                var worker = new BackgroundWorker();
                worker.DoWork += StartScanningAllDevices;
                worker.RunWorkerCompleted += CompletedScanningAllDevices;
                worker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Re-raises the DAQ change event with whatever _instDaqDevices holds at that moment.
        /// </summary>
        private void InstantiateWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            AllDaqDevicesChanged?.Invoke(this, new DevicesChangedEventArgs { Devices = _instDaqDevices });
        }

        /// <summary>
        /// Maps session device names, compared in lower case, to enumerator types, adding each type
        /// at most once no matter how many devices share a prefix. For example, the names
        /// "MicroCyrana 1" and "Opto-F2" add only the multimeter enumerator and the Firesting V2
        /// enumerator. No UL enumerator is added on this path.
        /// </summary>
        private void InstantiateSessionDevices(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            List<IDeviceEnumerator> searchDevices = new List<IDeviceEnumerator>();

            // A device element without a name child throws here on the worker thread;
            // CompletedScanningAllDevices then logs the error and skips the events and the save.
            var sessionDeviceNames = sessionxml.Elements("session").Elements("devices").Elements("device").Select(dev => dev.Element("name").Value).ToList();
            
            if (sessionDeviceNames.Any(n => n.ToLower().StartsWith("microcyrana")))
                searchDevices.Add(new Device.Multimeter.MultimeterDeviceEnumerator());

            if (sessionDeviceNames.Any(n => n.ToLower().StartsWith("opto-f")))
                searchDevices.Add(new Device.Firesting.FirestingDeviceV2Enumerator());

            if (sessionDeviceNames.Any(n => n.ToLower().StartsWith("microoptode")))
                searchDevices.Add(new Device.Firesting.FirestingDeviceEnumerator());

            // Session field multimeters are probed with the short 500 timeout rather than the 3000
            // used by the DAQ-only scan.
            if (sessionDeviceNames.Any(n => n.ToLower().StartsWith("field multimeter")))
                searchDevices.Add(new Device.FieldMultimeter.FieldMultimeterDeviceEnumerator(_service.LoadFieldDevices(), _mainDispatcher, FIRST_FIELD_MULTIMETER_SCAN_TIMEOUT));
            
            // Names that contain both "briteza" and "opto-f" are left to the Firesting V2
            // enumerator above, so they do not also start a BriteZa search.
            if (sessionDeviceNames.Any(n => n.ToLower().Contains("briteza") && !n.ToLower().Contains("opto-f")))
                searchDevices.Add(new BriteZaDeviceEnumerator(true));

            if (sessionDeviceNames.Any(n => n.ToLower().StartsWith("belvavio-mini")))
                searchDevices.Add(new Device.MiniDataLogger.Enumerator());


            // Instantiate session devices 
            _instDaqDevices = DevicesEnumerator.InstantiateSpecificDevices(searchDevices);
            // Motors are always found by a full motor scan; the session file records only DAQ
            // devices.
            MotorsHelper.Motors = DevicesEnumerator.ScanMotorDevices(FIRST_FIELD_MULTIMETER_SCAN_TIMEOUT);
        }

        public void ScanMotors()
        {
            var worker = new BackgroundWorker();
            worker.DoWork += StartMotorsScan;
            worker.RunWorkerCompleted += CompletedMotorsScan;
            worker.RunWorkerAsync();
        }

        private void StartScanningAllDevices(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            // Resets the issue text to its header before the DAQ and motor scans, which both
            // append to it.
            DevicesEnumerator.Exceptions = SCAN_ERROR_DESCRIPTION;
            _instDaqDevices = DevicesEnumerator.ScanDaqDevices(FIRST_FIELD_MULTIMETER_SCAN_TIMEOUT);
            MotorsHelper.Motors = DevicesEnumerator.ScanMotorDevices(FIRST_FIELD_MULTIMETER_SCAN_TIMEOUT);
        }
        /// <summary>
        /// Clears IsScanning and calls InvalidateRequerySuggested, so that commands re-evaluate
        /// CanExecute. When the worker threw, it logs the error and returns without raising events,
        /// setting globals or saving, which leaves the previous session file in place.
        /// </summary>
        private void CompletedScanningAllDevices(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            IsScanning = false;
            CommandManager.InvalidateRequerySuggested();
            if (runWorkerCompletedEventArgs.Error != null)
            {
                Log.Error($"Device scan failed: {runWorkerCompletedEventArgs.Error}");
                return;
            }
            AllDaqDevicesChanged?.Invoke(this, new DevicesChangedEventArgs { Devices = _instDaqDevices });
            MotorDevicesChanged?.Invoke(this, new DevicesChangedEventArgs { Devices = MotorsHelper.Motors });

            if (DevicesEnumerator.HasExceptions)
            {
                // The alert is queued on the captured dispatcher. Its owner is the single active
                // window, or null when no window is active.
                _mainDispatcher.BeginInvoke(new Action(() => RadWindow.Alert(
                    new DialogParameters
                    {
                        Content = DevicesEnumerator.Exceptions,
                        Header = "Issues",
                        Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                    })));
            }

            // Set static values
            GlobalSetters.SetCurrentDevices(_instDaqDevices);
            // Saving only after a successful scan means session.xml always lists devices that were
            // actually found.
            SaveSession();
        }
        /// <summary>
        /// Rescans only DAQ devices, with the longer 3000 field-multimeter timeout; motors are left
        /// as they are.
        /// </summary>
        private void StartScanningDAQDevices(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            DevicesEnumerator.Exceptions = SCAN_ERROR_DESCRIPTION;
            _instDaqDevices = DevicesEnumerator.ScanDaqDevices(FieldMultimeterScanTimeout);
        }
        /// <summary>
        /// Unlike the all-devices handler, this one does not call GlobalSetters.SetCurrentDevices,
        /// though it still saves the session.
        /// </summary>
        private void CompletedScanningDAQDevices(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            Log.Info("Completing DAQ scan");
            IsScanning = false;
            CommandManager.InvalidateRequerySuggested();
            AllDaqDevicesChanged?.Invoke(this, new DevicesChangedEventArgs { Devices = _instDaqDevices });
            if (DevicesEnumerator.HasExceptions)
            {
                _mainDispatcher.BeginInvoke(new Action(() => RadWindow.Alert(
                    new DialogParameters
                    {
                        Content = DevicesEnumerator.Exceptions,
                        Header = "Issues",
                        Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                    })));
            }

            Log.Info("DAQ scan completed");
            SaveSession();
        }

        private void StartMotorsScan(object sender, DoWorkEventArgs doWorkEventArgs)
        {
            DevicesEnumerator.Exceptions = SCAN_ERROR_DESCRIPTION;
            // Replaces the helper's motor collection with the list returned by the fresh scan.
            MotorsHelper.Motors = DevicesEnumerator.ScanMotorDevices(FieldMultimeterScanTimeout);
        }
        /// <summary>
        /// Raises only the motor event and writes no session file, since the session records only
        /// DAQ devices.
        /// </summary>
        private void CompletedMotorsScan(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
        {
            IsScanning = false;
            CommandManager.InvalidateRequerySuggested();
            MotorDevicesChanged?.Invoke(this, new DevicesChangedEventArgs { Devices = MotorsHelper.Motors });

            if (DevicesEnumerator.HasExceptions)
            {
                _mainDispatcher.BeginInvoke(new Action(() => RadWindow.Alert(
                    new DialogParameters
                    {
                        Content = DevicesEnumerator.Exceptions,
                        Header = "Issues",
                        Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                    })));
            }
        }

        /// <summary>
        /// Relays the change to CalibrationChanged subscribers, passing the calibrations helper as
        /// the sender.
        /// </summary>
        public void UpdateCalibrations(CalibrationsHelper calibrationsHelper, ISensor sensor, ICalibration calibration)
        {
            CalibrationChanged?.Invoke(calibrationsHelper, sensor, calibration);
        }

        /// <summary>
        /// Builds a new flat list on every get, holding the sensors of every experiment device in
        /// device order. It returns an empty list when ExperimentDaqDevices is null.
        /// </summary>
        public IEnumerable<ISensor> ExperimentSensors
        {
            get
            {
                IList<ISensor> sensors = new List<ISensor>();
                if (ExperimentDaqDevices != null)
                {
                    foreach (var device in (IList<AppDaqDevice>)ExperimentDaqDevices)
                    {
                        foreach (var s in device.Sensors)
                        {
                            sensors.Add(s);
                        }
                    }
                }

                return sensors;
            }
        }

        /// <summary>
        /// Null until the first DAQ or session scan completes.
        /// </summary>
        public IEnumerable<IDAQDevice> CurrentDevices => _instDaqDevices;

        public event CalibrationChangedEventHandler CalibrationChanged;
        public event DevicesChangedEventHandler AllDaqDevicesChanged;
        public event DevicesChangedEventHandler MotorDevicesChanged;

        public MotorsHelper MotorsHelper { get; }
        /// <summary>
        /// The completion handlers set this back to false; setting it to true is left to callers.
        /// </summary>
        public bool IsScanning { get; set; }
        public IDevicesEnumerator DevicesEnumerator { get; }
        private readonly Dispatcher _mainDispatcher;
        private readonly IInfrastructureService _service;
        /// <summary>
        /// The header text that each scan's issue report starts with; every issue line found is
        /// appended below it.
        /// </summary>
        private const string SCAN_ERROR_DESCRIPTION = "One or more issues occurred during the device scanning:\n\n";
        private const int FIRST_FIELD_MULTIMETER_SCAN_TIMEOUT = 500;
        private IEnumerable<IDAQDevice> _instDaqDevices;
    }

    /// <summary>
    /// Keeps the devices from the last DAQ scan in _daqDevices so that a rescan can disconnect them
    /// first. Exceptions accumulates issue text across calls until a caller resets it.
    /// </summary>
    public class DevicesEnumerator : IDevicesEnumerator
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private BriteZaDeviceEnumerator briteZaEnumerator;
        public string Exceptions { get; set; }
        public bool HasExceptions { get; set; }

        private readonly Dispatcher _mainDispatcher;

        private readonly IList<IDAQDevice> _daqDevices;
        private IList<IMotorDevice> _motorDevices;

        private readonly IInfrastructureService _service;
        /// <summary>
        /// The next sensor number to hand out, reset to 1 at the start of each DAQ scan. For
        /// example, a first device with 2 sensors gets 1 and 2, and the next device with 3 sensors
        /// gets 3, 4 and 5.
        /// </summary>
        private int _sensorNumber = 1;

        public DevicesEnumerator(IInfrastructureService service)
        {
            _mainDispatcher = Dispatcher.CurrentDispatcher;
            _service = service;
            _daqDevices = new List<IDAQDevice>();
            _motorDevices = new List<IMotorDevice>();
        }

        /// <summary>
        /// The order of searchDevices fixes the order in which devices are added, and so how their
        /// sensors are numbered.
        /// </summary>
        public IEnumerable<IDAQDevice> ScanDaqDevices(int fieldMultimeterTimeout)
        {
            HasExceptions = false;
            _sensorNumber = 1; // Reset all sensor counters when a new scan happens
            var appInfrastructure = (AppInfrastructure)DependencyResolver.Instance.Get<IAppInfrastructure>();
            appInfrastructure.Messenger.Register<MsgFirmwareVersionCheckReady>(this, CheckFirmware);

            // Earlier devices are stopped and disconnected before the list is cleared, since after
            // Clear this class no longer holds them.
            foreach (var d in _daqDevices)
            {
                d.StopIOBackground();
                d.Disconnect();
            }
            _daqDevices.Clear();

            var searchDevices = new List<IDeviceEnumerator>
            {
                new Device.Multimeter.MultimeterDeviceEnumerator(),
                new Device.UL.UlDeviceEnumerator(),
                new Device.Firesting.FirestingDeviceEnumerator(),
                new Device.FieldMultimeter.FieldMultimeterDeviceEnumerator(_service.LoadFieldDevices(), _mainDispatcher, fieldMultimeterTimeout),
                new BriteZaDeviceEnumerator(true),
                new Device.Firesting.FirestingDeviceV2Enumerator(),
                new Device.MiniDataLogger.Enumerator()
            };

            var args = Environment.GetCommandLineArgs();
            // GetCommandLineArgs puts the executable at index 0, so this checks whether the third
            // user-supplied argument is exactly "debug".
            if (args.Length >= 4 && args[3] == "debug")
            {
                searchDevices.Add(new Device.UL.DummyULDevice.DummyDeviceEnumerator());
            }

            var devices = new List<IDAQDevice>();

            var totalTime = 0l;
            var preciseTime = "";

            // Each enumerator runs inside its own try, so one failing device type is logged while
            // the remaining types are still searched.
            foreach (var enumerator in searchDevices)
            {
                try
                {
                    var watch = new System.Diagnostics.Stopwatch();
                    watch.Start();
                    Console.WriteLine(DateTime.Now.ToString() + ":" + DateTime.Now.Millisecond.ToString());
                    var daqs = enumerator.FindDevices();
                    // Reuses the result when it is already a list, and otherwise materialises it
                    // so that FindDevices is enumerated only once.
                    var daqList = daqs as IList<ICOMDevice> ?? daqs.ToList();
                    Log.Info("DAQs found: " + daqList.Count().ToString());
                    // With a default ToString this is the full type name; part 3 of
                    // "Suite.Device.Multimeter.MultimeterDeviceEnumerator" gives "Multimeter". A
                    // name with fewer than four parts throws here, and that enumerator's found
                    // devices are then never added.
                    preciseTime += "\n - DAQ: " + enumerator.ToString().Split('.')[3].Replace("DeviceEnumerator", "") + ", Time: " + watch.ElapsedMilliseconds.ToString();
                    totalTime = totalTime + watch.ElapsedMilliseconds;
                    // Each reported issue becomes an "Issue: ..." line appended under the header
                    // that the caller set.
                    if (enumerator.Exceptions.Count > 0)
                    {
                        foreach (var exception in enumerator.Exceptions)
                        {
                            Exceptions += "Issue: " + exception + "\n";
                        }
                        HasExceptions = true;
                    }

                    foreach (var d in daqList)
                    {
                        // The cast throws if an enumerator returns a device that is not an
                        // IDAQDevice, and the catch below logs it.
                        AddDaqDevice((IDAQDevice)d);
                        // Only objects of exactly the MultimeterDevice type, not subclasses, get a
                        // streaming interval of 10 when the experiment type is Photo.
                        if (appInfrastructure.ExperimentSettings.Type == ExperimentType.Photo && d.GetType() == typeof(Device.Multimeter.MultimeterDevice))
                        {
                            (d as Device.Multimeter.MultimeterDevice).ChangeStreamingInterval(10);
                        }

                    }
                }
                catch (Exception e)
                {
                    Log.Error("Enumerator generated an error", e);
                }
            }
            Log.Info("Total DAQ-Device scanning time: " + totalTime.ToString() + preciseTime);

            // Copies the internal list, so the caller keeps a snapshot that later scans do not
            // change.
            if (_daqDevices != null)
            {
                devices.AddRange(_daqDevices);
            }
            return devices;
        }

        /// <summary>
        /// Runs the same loop as ScanDaqDevices over the caller's enumerators. It neither
        /// disconnects nor clears earlier devices, so any it already holds are returned too. In
        /// debug mode it also adds the dummy enumerator to the caller's own list.
        /// </summary>
        public IEnumerable<IDAQDevice> InstantiateSpecificDevices(List<IDeviceEnumerator> searchDevices)
        {
            HasExceptions = false;
            _sensorNumber = 1; // Reset all sensor counters when a new scan happens
            var appInfrastructure = (AppInfrastructure)DependencyResolver.Instance.Get<IAppInfrastructure>();

            var args = Environment.GetCommandLineArgs();
            if (args.Length >= 4 && args[3] == "debug")
            {
                searchDevices.Add(new Device.UL.DummyULDevice.DummyDeviceEnumerator());
            }

            var devices = new List<IDAQDevice>();

            var totalTime = 0l;
            var preciseTime = "";

            foreach (var enumerator in searchDevices)
            {
                try
                {
                    var watch = new System.Diagnostics.Stopwatch();
                    watch.Start();
                    Console.WriteLine(DateTime.Now.ToString() + ":" + DateTime.Now.Millisecond.ToString());
                    var daqs = enumerator.FindDevices();
                    var daqList = daqs as IList<ICOMDevice> ?? daqs.ToList();
                    Log.Info("DAQs found: " + daqList.Count().ToString());
                    preciseTime += "\n - DAQ: " + enumerator.ToString().Split('.')[3].Replace("DeviceEnumerator", "") + ", Time: " + watch.ElapsedMilliseconds.ToString();
                    totalTime = totalTime + watch.ElapsedMilliseconds;
                    if (enumerator.Exceptions.Count > 0)
                    {
                        foreach (var exception in enumerator.Exceptions)
                        {
                            Exceptions += "Issue: " + exception + "\n";
                        }
                        HasExceptions = true;
                    }

                    foreach (var d in daqList)
                    {
                        AddDaqDevice((IDAQDevice)d);
                        if (appInfrastructure.ExperimentSettings.Type == ExperimentType.Photo && d.GetType() == typeof(Device.Multimeter.MultimeterDevice))
                        {
                            (d as Device.Multimeter.MultimeterDevice).ChangeStreamingInterval(10);
                        }

                    }
                }
                catch (Exception e)
                {
                    Log.Error("Enumerator generated an error", e);
                }
            }
            Log.Info("Total DAQ-Device scanning time: " + totalTime.ToString() + preciseTime);

            if (_daqDevices != null)
            {
                devices.AddRange(_daqDevices);
            }
            return devices;
        }

        /// <summary>
        /// Creates a BriteZa enumerator just for this check, runs it against the firmware version
        /// carried by the message, then disconnects it and drops it.
        /// </summary>
        private void CheckFirmware(MsgFirmwareVersionCheckReady msg)
        {
            briteZaEnumerator = new BriteZaDeviceEnumerator();
            briteZaEnumerator?.DoBriteZaCheck(msg.BriteZaFirmwareVersion);
            briteZaEnumerator.Disconnect();
            briteZaEnumerator = null;
        }

        /// <summary>
        /// Without a product licence it returns a new empty list and leaves the previous motors
        /// connected. Otherwise it disconnects the old motors and starts a new list, so lists
        /// returned earlier keep their old entries.
        /// </summary>
        public IEnumerable<IMotorDevice> ScanMotorDevices(int fieldMotorTimeout)
        {
            HasExceptions = false;
            if(Foundation.License.IsProductLicenced == false)
            {
                return new List<IMotorDevice>();
            }

            foreach (var d in _motorDevices)
            {
                d.Disconnect();
            }

            _motorDevices = new List<IMotorDevice>();

            var searchDevices = new List<IDeviceEnumerator>();
            searchDevices.Add(new Device.QuavaRix.MotorDeviceEnumerator());
            searchDevices.Add(new Device.FieldMotor.FieldMotorDeviceEnumerator(_mainDispatcher, _service.LoadFieldDevices(), fieldMotorTimeout));
            searchDevices.Add(new Device.Motor.MotorDeviceEnumerator());
            searchDevices.Add(new Device.MotorPI.PIMotorDeviceEnumerator());

            // In debug mode it also adds the dummy UL enumerator and a second QuavaRix enumerator
            // constructed with true.
            var args = Environment.GetCommandLineArgs();
            if (args.Length >= 4 && args[3] == "debug")
            {
                searchDevices.Add(new Device.UL.DummyULDevice.DummyDeviceEnumerator());
                searchDevices.Add(new Device.QuavaRix.MotorDeviceEnumerator(true));
            }

            var totalTime = 0l;
            var preciseTime = "";

            foreach (var enumerator in searchDevices)
            {
                try
                {
                    var watch = new System.Diagnostics.Stopwatch();
                    watch.Start();
                    var devices = enumerator.FindDevices();
                    // Times FindDevices the same way the DAQ loop does, using the same part-3
                    // naming, which throws on type names with fewer than four parts.
                    preciseTime += "\n - Motor: " + enumerator.ToString().Split('.')[3].Replace("DeviceEnumerator", "") + ", Time: " + watch.ElapsedMilliseconds.ToString();
                    totalTime = totalTime + watch.ElapsedMilliseconds;
                    if (enumerator.Exceptions.Count > 0)
                    {
                        foreach (var exception in enumerator.Exceptions)
                        {
                            Exceptions += "Issue: " + exception + "\n";
                        }
                        HasExceptions = true;
                    }

                    foreach (var d in devices)
                    {
                        _motorDevices.Add((IMotorDevice)d);
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Motor enumerator generated an error", e);
                }
            }
            Log.Info("Total Motor-Device scanning time: " + totalTime.ToString() + preciseTime);
            // Returns the internal list itself, unlike the DAQ scan, so a later licensed scan
            // replaces it rather than changing it.
            return _motorDevices;
        }

        /// <summary>
        /// Numbers the device's sensors from the running counter before storing the device; a
        /// device with null Sensors is still stored.
        /// </summary>
        private void AddDaqDevice(IDAQDevice device)
        {
            if (device.Sensors != null)
            {
                foreach (var s in device.Sensors)
                {
                    s.Number = _sensorNumber;
                    _sensorNumber++;
                }
            }
            _daqDevices.Add(device);
        }
    }

    /// <summary>
    /// Plain settings record; the scans read Type to decide whether multimeters get the shorter
    /// streaming interval.
    /// </summary>
    public class ExperimentSettings
    {
        public long ExperimentId { get; set; }

        public string Name { get; set; }

        public string ExperimentDescription { get; set; }
        public DateTime Created { get; set; }

        public ExperimentType Type { get; set; }
    }
}
