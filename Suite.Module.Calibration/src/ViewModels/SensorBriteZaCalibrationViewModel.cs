/*
 * Drives the calibration screen for one sensor on a BriteZa device, sitting between the UI and a
 * SensorBriteZaCalibrationModel. The model raises events when points are added, cleared or
 * retrieved and when the light calibration changes. The handlers copy the model's points into
 * observable collections, derive two fitted-line endpoints from the selected BriteZa calibration's
 * slope and intercept, and recompute the chart's axis ranges. Commands add and delete points,
 * apply a new calibration (save, register, select, apply, then recalibrate the experiment) or
 * record a light sensor's on and off signals. Outside Loaded mode, dispatcher timers copy
 * temperature and pressure from the chosen source sensors into the two-point facet each second and
 * refresh the live reading every 500 ms until the experiment closes.
 */
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Calibration.Events;
using Suite.Module.Calibration.Helpers;
using Suite.Module.Calibration.Models;
using Suite.Module.Calibration.ViewModels.DataViewModels;
using Suite.Module.Calibration.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Suite.Infrastructure.Converters;
using Suite.Utilities;
using Suite.Utilities.Helpers;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using Suite.Utilities.ViewModel;
using Timer = System.Windows.Threading.DispatcherTimer;

namespace Suite.Module.Calibration.ViewModels
{
    /// <summary>
    /// Sensor, Device, Calibrations, SelectedCalibration, LastCalibration, IsCalibratingAllowed and
    /// CanRetrieveLastCalibration are used here but are not declared in this class, so they are
    /// inherited members. Many members cast Sensor to SwBriteZaMmmSensor or BriteZaMmmSensor and
    /// expect that cast to succeed.
    /// </summary>
    public class SensorBriteZaCalibrationViewModel : ACalibrationViewModel
    {
        /// <summary>
        /// When true, every Temperature change recomputes Concentration through CalculateRedoxMv,
        /// and AddPoint uses the redox path for redox sensors.
        /// </summary>
        private bool useOnePointCalibration;
        /// <summary>
        /// Set by the OptodeSelectedPressureMode setter: true only while the selected pressure
        /// entry is the "Constant-user defined" one.
        /// </summary>
        private bool _isManualPressure = false;
        private double _temperature;
        /// <summary>
        /// Backs IsManualTemp. It is set by the OptodeSelectedTemperatureMode setter from the
        /// selected entry's name, not from the entry's CalibrationType.
        /// </summary>
        private bool _isManualCalibration;
        private OptodeTemperatureViewModel _optodeSelectedTemperatureMode;
        private OptodePressureViewModel _optodeSelectedPressureMode;
        /// <summary>
        /// Starts at 1013 from the constructor. UpdatePressureStatus overwrites it each second when
        /// a pressure sensor is the selected source.
        /// </summary>
        private double _firestingPressure;
        /// <summary>
        /// Held as int, so the Salinity setter truncates: 35.7 is stored and read back as 35.
        /// </summary>
        private int _salinity;
        /// <summary>
        /// Created only outside Loaded mode. In Loaded mode it stays null, which is why
        /// AppInfrastructureOnCloseExperiment stops it with the null-conditional operator.
        /// </summary>
        private readonly Timer _updateFirestingStatusTimer;
        /// <summary>
        /// Same lifetime as _updateFirestingStatusTimer. Its tick handler writes the measured
        /// pressure into the facet and into FirestingPressure.
        /// </summary>
        private readonly Timer _updatePressureStatusTimer;
        /// <summary>
        /// One window instance is reused for every OpenConcentrationWindow call, and its header and
        /// content are reset each time.
        /// </summary>
        private readonly RadWindow _radWindow = new RadWindow();
        /// <summary>
        /// Null when the facet that Sensor creates does not implement ITwoPointCalibrationFacet.
        /// UpdatePressureStatus checks for that before writing pressure.
        /// </summary>
        private ITwoPointCalibrationFacet _facet;
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly SensorBriteZaCalibrationModel _model;
        /// <summary>
        /// Mirrors the model's calibration points for the grid and chart. DeletePoint,
        /// LoadSelectedCalibrationPoints and UpdateLightCalibrationPoints replace the instance
        /// instead of editing it.
        /// </summary>
        private ObservableCollection<CalibrationPoint> _calibrationPoints;
        /// <summary>
        /// Normally holds exactly two endpoints of the selected calibration's line, or none. For
        /// light sensors it is the same collection object as CalibrationPoints.
        /// </summary>
        private ObservableCollection<CalibrationPoint> _calibrationLinePoints;
        private bool _isLightOn;
        /// <summary>
        /// The four axis bounds are written only by RecalculateMinMax, from the points in
        /// CalibrationPoints.
        /// </summary>
        private double _minimumY;
        private double _maximumY;
        private double _minimumX;
        private double _maximumX;
        /// <summary>
        /// Filled from LightSensorSpecific when both stored signals exist, or from the values the
        /// model returns in CalibrateLightOn and CalibrateLightOff.
        /// </summary>
        private double _lightOnSignal;
        private double _lightOffSignal;

        /// <summary>
        /// The order matters. Model events are hooked first, then the facet and defaults are set,
        /// and the collections are created before anything fills them. Only after that do the
        /// timers, the import state and the BriteZaMmm-specific calibration retrieval run.
        /// </summary>
        public SensorBriteZaCalibrationViewModel(IAppInfrastructure appInfrastructure, SensorBriteZaCalibrationModel model)
            : base(appInfrastructure, model)
        {
            _model = model;
            _appInfrastructure = appInfrastructure;
            _model.PointAdded += ModelOnPointAdded;
            _model.CalibrationRetrieved += ModelOnCalibrationRetrieved;
            _model.ClearAllCalibrationPoints += ModelOnClearAllCalibrationPoints;
            _model.LightCalibrationChanged += ModelOnLightCalibrationChanged;
            appInfrastructure.CloseExperiment += AppInfrastructureOnCloseExperiment;
            _appInfrastructure.Messenger.Register<MsgDeviceChanged>(this, onDeviceChanged);
            OpenConcentrationWindowCommand = new RelayCommand(param => OpenConcentrationWindow());
            AddPointCommand = new RelayCommand(param => AddPoint(), CanAddPoint);
            ApplyCalibrationCommand = new RelayCommand(parm => ApplyNewCalibration(), CanApplyCalibration);
            ClearAllPointsCommand = new RelayCommand(param => ClearAllPoints());
            CalibrateLightOnCommand = new RelayCommand(param => CalibrateLightOn(), CanCalibrateLight);
            CalibrateLightOffCommand = new RelayCommand(param => CalibrateLightOff(), CanCalibrateLight);
            ApplyLightSensorCalibrationCommand = new RelayCommand(param => ApplyLightSensorCalibration(), CanApplyLightSensorCalibration);

            // Created before Temperature and FirestingPressure are set, so the timer handlers have
            // a facet to write into from their first tick.
            _facet = Sensor.CreateCalibrationFacet() as ITwoPointCalibrationFacet;

            // useOnePointCalibration is still false here, so setting Temperature only forwards 20
            // to the model and does not change Concentration.
            Temperature = 20d;
            // On an eligible BriteZaMmm sensor type this also writes 1013 into the sensor's
            // ManualPressureValue, through the FirestingPressure setter.
            FirestingPressure = 1013d;

            // These collections must exist before LoadCalibrationData and LoadCalibrationPoints.
            // Those methods add to CalibrationPoints and CalibrationLinePoints, and through
            // UpdateTemperatureModes and UpdatePressureModes to the two sensor lists.
            CalibrationPoints = new ObservableCollection<CalibrationPoint>();
            CalibrationLinePoints = new ObservableCollection<CalibrationPoint>();
            TemperatureSensors = new ObservableCollection<OptodeTemperatureViewModel>();
            PressureSensors = new ObservableCollection<OptodePressureViewModel>();

            // Fills Calibrations and the temperature and pressure modes, or wires the light events
            // for a light sensor. LoadCalibrationPoints then copies the model's points.
            LoadCalibrationData();
            LoadCalibrationPoints();

            // Hooks every current experiment sensor so that a reconfiguration refreshes both
            // source lists.
            TrackDeviceReconfiguration();

            // No timers are created in Loaded mode, so temperature and pressure are never pulled
            // from source sensors there.
            if (_appInfrastructure.AppMode != AppMode.Loaded)
            {
                _updateFirestingStatusTimer =
                new Timer
                {
                    Interval = TimeSpan.FromMilliseconds(1000d)
                };
                // Ticks every 1000 ms on the dispatcher thread, so UpdateOptodeStatus can set
                // bound properties directly.
                _updateFirestingStatusTimer.Tick += UpdateOptodeStatus;
                _updateFirestingStatusTimer.Start();

                _updatePressureStatusTimer =
                new Timer
                {
                    Interval = TimeSpan.FromMilliseconds(1000d)
                };
                // Runs on the same 1000 ms schedule as the temperature timer but independently of
                // it.
                _updatePressureStatusTimer.Tick += UpdatePressureStatus;
                _updatePressureStatusTimer.Start();
            }
            // Resolved once and used as the dialog content on every OpenConcentrationWindow call.
            // Its DataContext is expected to be a ConcentrationViewModel.
            ConcentrationView = DependencyResolver.Instance.Get<ConcentrationView>(_appInfrastructure.AppContext);

            // Light sensors have no BriteZa calibration to import.
            if (Sensor.Type != Suite.Device.Enums.SensorType.Light)
            {
                // Sets LastCalibration from the last stored BriteZa calibration for this device's
                // serial, without adding it to Calibrations.
                SetLastCalibration();
            }

            if (_appInfrastructure.AppMode != AppMode.Loaded)
            {
                // Outside Loaded mode calibrating starts allowed. ClearAllPoints can set it true
                // again but never sets it false.
                IsCalibratingAllowed = true;
                setImportCalibrationButton();

                _timer = new Timer();
                // The tick only raises PropertyChanged. The binding then rereads SensorLastValue,
                // which asks the sensor for its latest value.
                _timer.Tick += (a, c) => OnPropertyChanged(() => SensorLastValue);
                _timer.Interval = TimeSpan.FromMilliseconds(500d);
                _timer.Start();
            }

            // This is an exact type comparison, so a type derived from BriteZaMmm does not enter
            // this block.
            if (Device.GetType() == typeof(BriteZaMmm))
            {
                if (_appInfrastructure.AppMode != AppMode.Loaded)
                {
                    // Any exception in this block ends it without a message. Whatever was added to
                    // Calibrations before the failure stays, and the most recent calibration may
                    // be left unselected.
                    try
                    {
                        // Retrieve factory.  
                        ICalibrationDataViewModel factCal = RetrieveBriteZaCalibration(CalibrationRetrievalType.FactoryCalibration, model.Sensor);
                        // The factory calibration is fetched only to copy its serial into the
                        // sensor. When factCal is not a BriteZaCalibrationDataViewModel, the
                        // serial written is null.
                        string serial = (factCal as BriteZaCalibrationDataViewModel)?.SerialNumber;
                        (Sensor as SwBriteZaMmmSensor).SensorSerial = serial;
                        DateTime? timeCreated = (factCal as BriteZaCalibrationDataViewModel)?.Calibration.TimeCreated;

                        // Retrieve current.  
                        ICalibrationDataViewModel curCal = RetrieveBriteZaCalibration(CalibrationRetrievalType.FieldCalibration, model.Sensor);
                        serial = (curCal as BriteZaCalibrationDataViewModel)?.SerialNumber;
                        // This replaces the factory time. The field calibration is added and saved
                        // only if it exists, its serial is not "0" and its creation year is not
                        // 1970. A null timeCreated passes the year test, because a null int? is
                        // never equal to 1970.
                        timeCreated = (curCal as BriteZaCalibrationDataViewModel)?.Calibration.TimeCreated;

                        // Add recent calibrations.  
                        if (timeCreated?.Year != 1970 && curCal != null && serial != "0")
                        {
                            Calibrations.Add(curCal);
                            // Persists the retrieved field calibration through the model before
                            // local calibrations are merged in.
                            _model.SaveBriteZaCalibration(curCal.Calibration);
                        }

                        if (Sensor.Type != Suite.Device.Enums.SensorType.Light)
                        {
                            // Appends the last locally stored calibration for this device,
                            // numbered after the entries already in Calibrations.
                            GetLastLocalCalibration();
                        }
                        // Runs after both additions, so the newest of the device and local
                        // calibrations is the one selected and applied.
                        SelectMostRecentCalibration();
                    }
                    catch (Exception) { }
                }
                else if (_appInfrastructure.AppMode == AppMode.Loaded)
                {
                    // In Loaded mode nothing is read from the device. The experiment is only
                    // recalculated with the model's current calibration.
                    _model.RecalibrateExperiment();
                }

                // Each Updated event clears the list and rebuilds it from GetCalibations. The
                // second handler below then replaces the collection.
                _appInfrastructure.CalibrationsHelper.Updated += (s, e) =>
                {
                    Calibrations.Clear();
                    IEnumerable<ICalibrationDataViewModel> calibrations = GetCalibations();
                    foreach (ICalibrationDataViewModel calibration in calibrations)
                    {
                        Calibrations.Add(calibration);
                    }
                };

                // This runs after the handler above. For BriteZaMmm devices it replaces
                // Calibrations with a new collection built only from BriteZaCalibration items,
                // numbered from 1.
                _appInfrastructure.CalibrationsHelper.Updated += (s, e) => UpdateCalibrations();
                // Applying a calibration sends MsgCalibrationChanged, which can change which
                // temperature sensors CalibrationsHelper reports as calibrated. The temperature
                // list is refreshed on each such message.
                _appInfrastructure.Messenger.Register<MsgCalibrationChanged>(this, CalibrationChanged);

            }
        }

        private void CalibrationChanged(MsgCalibrationChanged message)
        {
            UpdateTemperatureModes();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the refresh on the UI thread and blocks the sender until it
        /// finishes, so the message can come from any thread.
        /// </summary>
        private void onDeviceChanged(MsgDeviceChanged message)
        {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    OnPropertyChanged(() => IsCalibrated);
                    setImportCalibrationButton();
                });
        }

        /// <summary>
        /// Called from the constructor outside Loaded mode and on every MsgDeviceChanged, so the
        /// import button follows the sensor's IsActive state over time.
        /// </summary>
        private void setImportCalibrationButton()
        {
            // Only SwBriteZaMmmSensor gates importing on the sensor being active. Every other
            // sensor always allows it.
            if (_model.Sensor.GetType() == typeof(SwBriteZaMmmSensor))
            {
                if ((_model.Sensor as BriteZaMmmSensor).IsActive)
                {
                    CanRetrieveLastCalibration = true;
                }
                else
                {
                    CanRetrieveLastCalibration = false;
                }
            }
            else
            {
                CanRetrieveLastCalibration = true;
            }
        }

        /// <summary>
        /// Bound to the manual pressure entry and also written each second by UpdatePressureStatus.
        /// ApplyNewCalibration reads the pressure back from the facet's ManualPressureValue,
        /// truncated to int, not from this field.
        /// </summary>
        public double FirestingPressure
        {
            get
            {
                return _firestingPressure;
            }
            set
            {
                _firestingPressure = value;
                // The change is raised before the facet write, so the UI shows the value even for
                // sensor types whose facet is left untouched.
                OnPropertyChanged(() => FirestingPressure);

                // Manual pressure reaches the sensor's facet only for BriteZaMmm sensors that are
                // not CUSTOM, SALINITY or ODO.
                if (Device.GetType() == typeof(BriteZaMmm) &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.CUSTOM &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.optode)
                {
                    (Sensor as SwBriteZaMmmSensor)._calibrationFacet.ManualPressureValue = _firestingPressure;
                }
            }
        }

        /// <summary>
        /// Runs on each temperature-timer tick. An automatic source sensor's reading is converted
        /// by CalibrationsHelper, stored in the facet and copied into Temperature. In manual mode
        /// the user's Temperature is pushed into the facet instead, except for SALINITY, optode and
        /// CUSTOM sensor types.
        /// </summary>
        private void UpdateOptodeStatus(object sender, EventArgs e)
        {
            // Nothing is selected until UpdateTemperatureModes runs for a BriteZaMmm device, so
            // other devices return here on every tick.
            if (OptodeSelectedTemperatureMode == null)
            {
                return;
            }

            if (OptodeSelectedTemperatureMode.CalibrationType != OptodeTemperatureViewModel.CalibrationTypes.Manual)
            {
                // Uses the source sensor's calibration, not this sensor's, to turn its raw last
                // value into a temperature.
                _facet.Temperature = _appInfrastructure.CalibrationsHelper.GetCalibratedValue(OptodeSelectedTemperatureMode.Sensor, OptodeSelectedTemperatureMode.Sensor.GetLastValue());
                // Going through the Temperature setter also updates _model.Temperature and, in
                // one-point mode, recomputes Concentration.
                Temperature = _facet.Temperature;
            }
            else
            {
                if ((Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.optode &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.CUSTOM)
                {
                    _facet.Temperature = Temperature;
                }
            }
        }

        /// <summary>
        /// Runs on each pressure-timer tick. The pressure is taken only when the selected entry is
        /// not manual and this sensor is not of SALINITY type; otherwise FirestingPressure keeps
        /// its last value.
        /// </summary>
        private void UpdatePressureStatus(object sender, EventArgs e)
        {
            if (OptodeSelectedPressureMode == null)
            {
                return;
            }
            if (OptodeSelectedPressureMode.CalibrationType != OptodePressureViewModel.CalibrationTypes.Manual && (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY)
            {
                ISensor pressureSensor = null;
                if (OptodeSelectedPressureMode.Device.Sensors.Any(s => s.Type == Suite.Device.Enums.SensorType.Pressure))
                {
                    // Single expects exactly one pressure sensor on the selected device and throws
                    // if there are several. The Any check above covers the case where there are
                    // none.
                    pressureSensor = OptodeSelectedPressureMode.Device.Sensors.Single(s => s.Type == Suite.Device.Enums.SensorType.Pressure);
                }
                if (_facet != null && pressureSensor != null)
                {
                    // The cast truncates, so a calibrated 1013.8 becomes 1013. FirestingPressure
                    // then receives 1013 and, for eligible sensor types, writes it back as
                    // ManualPressureValue.
                    _facet.Pressure = (int)_appInfrastructure.CalibrationsHelper.GetCalibratedValue(pressureSensor, pressureSensor.GetLastValue());
                    FirestingPressure = _facet.Pressure;
                }
            }
        }

        /// <summary>
        /// The getter returns the truncated int, so a bound value of 35.7 reads back as 35 right
        /// after it is set.
        /// </summary>
        public double Salinity
        {
            get
            {
                return _salinity;
            }
            set
            {
                _salinity = (int)value;
                OnPropertyChanged(() => Salinity);

                // Forwards the value to the sensor only on BriteZaMmm devices whose sensor is not
                // itself a SALINITY sensor.
                if (Device.GetType() == typeof(BriteZaMmm) &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY)
                {
                    (Sensor as SwBriteZaMmmSensor).Salinity = _salinity;
                }
            }
        }

        /// <summary>
        /// Unlike GetCalibations, this uses an is check, so types derived from BriteZaCalibration
        /// are kept, while TwoPointCalibration entries are dropped. Numbering restarts at 1 and
        /// skipped items do not consume a number.
        /// </summary>
        private void UpdateCalibrations()
        {
            if ((_model.Device != null) && (_model.Device.DeviceType == DeviceType.BriteZaMultimeter))
            {
                // A new collection is built and then swapped in, so any entry added to the old
                // Calibrations by other code disappears on each rebuild.
                ObservableCollection<ICalibrationDataViewModel> calibrations = new ObservableCollection<ICalibrationDataViewModel>();
                var i = 1;
                if (_model.Calibrations != null)
                {
                    foreach (var calibration in _model.Calibrations)
                    {
                        if (!(calibration is BriteZaCalibration))
                        {
                            continue;
                        }
                        var newItem = new BriteZaCalibrationDataViewModel(calibration as BriteZaCalibration, i);
                        newItem.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;

                        calibrations.Add(newItem);
                        ++i;
                    }
                }
                // Set calibrations to the property that is bound to the selected list.
                Calibrations = calibrations;
                OnPropertyChanged("Calibrations");
            }
        }

        private void TrackDeviceReconfiguration()
        {
            // Only sensors in the experiment at construction time get a handler, and the handlers
            // stay attached for the lifetime of those sensors.
            foreach (var sensor in _appInfrastructure.DeviceManager.ExperimentSensors)
            {
                sensor.Reconfigured += (s, e) =>
                {
                    UpdateTemperatureModes();
                    UpdatePressureModes();
                };
            }
        }

        /// <summary>
        /// Finds this view model's device among the experiment devices, loads the last stored
        /// calibration for its serial, copies it into a new BriteZaCalibration bound to the
        /// device's first sensor, marks it " (local)", saves it and appends it to Calibrations.
        /// </summary>
        private void GetLastLocalCalibration()
        {
            foreach (AppDaqDevice device in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                // Both the device Id and the sensor's calibration type must match. Otherwise the
                // loop moves on without doing anything.
                if (device.Device.Id == Device.Id && Sensor.CalibrationType == CalibrationType.BriteZaMultimeter)
                {
                    var briteZaCalibration = _appInfrastructure.CalibrationsHelper.GetLastBriteZaCalibration((device.Device as BriteZaMmm).SerialNumber, Sensor);
                    if (briteZaCalibration == null)
                    {
                        // This return leaves the whole method, not just this device, so later
                        // matching devices are not examined.
                        return;
                    }
                    string deviceSerialNumber = (device.Device as BriteZaMmm).SerialNumber ;
                    // A device serial of "0" or an empty serial discards the loaded calibration,
                    // so nothing is saved or listed.
                    if (deviceSerialNumber == "0" || deviceSerialNumber == "")
                    {
                        briteZaCalibration = null;
                    }
                    if (briteZaCalibration != null)
                    {
                        var newCalibration =
                            new BriteZaCalibration
                            {
                                TimeCreated = briteZaCalibration.TimeCreated,
                                ExperimentId = briteZaCalibration.ExperimentId,
                                Slope = briteZaCalibration.Slope,
                                R2 = briteZaCalibration.R2,
                                Intercept = briteZaCalibration.Intercept,
                                Unit = briteZaCalibration.Unit,
                                Polarisation = briteZaCalibration.Polarisation,
                                Gain = briteZaCalibration.Gain,
                                temp_comp_aNumber1 = briteZaCalibration.temp_comp_aNumber1,
                                ANumber = briteZaCalibration.ANumber,
                                temp_comp_as = briteZaCalibration.temp_comp_as,
                                temp_comp_bs = briteZaCalibration.temp_comp_bs,
                                calibration_Temp = briteZaCalibration.calibration_Temp,
                                calibration_pressure = briteZaCalibration.calibration_pressure,
                                calibration_relative_humidity = briteZaCalibration.calibration_relative_humidity,
                                SerialNumber = briteZaCalibration.SerialNumber
                            };
                        // Points is assigned from the stored calibration rather than rebuilt item
                        // by item.
                        newCalibration.Points = briteZaCalibration.Points;
                        // ElementAt(0) throws when the device has no sensors. The copy is always
                        // tied to the first sensor, whichever sensor this view model shows.
                        newCalibration.SensorId = (device.Device as BriteZaMmm).Sensors.ElementAt(0).Id;

                        LastCalibration =
                            new BriteZaCalibrationDataViewModel(newCalibration, Calibrations.Count + 1);
                        LastCalibration.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;
                        LastCalibration.Comment += " (local)";

                        LastCalibration.Calibration = newCalibration;
                        // Saved through SaveCalibration, whereas the field calibration in the
                        // constructor goes through SaveBriteZaCalibration.
                        _model.SaveCalibration(LastCalibration.Calibration);
                        
                        Calibrations.Add(LastCalibration);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the entry with the latest Time and applies it. Any exception, such as a Time
        /// string not in the expected format, is caught, and nothing is selected or recalculated.
        /// </summary>
        private void SelectMostRecentCalibration()
        {
            if (Calibrations == null)
                return;

            try
            {

                // Time must parse exactly as day-month-year with a 24-hour clock under the
                // invariant culture. One entry in another format makes ParseExact throw and aborts
                // the whole selection.
                ICalibrationDataViewModel mostRecentCalibration = Calibrations.OrderByDescending(a => DateTime.ParseExact(a.Time, "dd-MM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)).FirstOrDefault();

                if (mostRecentCalibration != null)
                {
                    // WarnAboutSelection is turned off only while IsSelected is set and is then
                    // restored, so this programmatic selection is made with warnings off.
                    mostRecentCalibration.WarnAboutSelection = false;
                    mostRecentCalibration.IsSelected = true;
                    mostRecentCalibration.WarnAboutSelection = true;
                    SelectedCalibration = mostRecentCalibration;
                    // ApplyOldCalibration throws when the newest entry holds a
                    // TwoPointCalibration. The catch below then skips RecalibrateExperiment.
                    ApplyOldCalibration();
                    _model.RecalibrateExperiment();
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Builds LastCalibration from the last stored BriteZa calibration of the matching device.
        /// It gets number 0 and " - Imported" appended to its comment, and it is not added to
        /// Calibrations.
        /// </summary>
        private void SetLastCalibration()
        {
            foreach (AppDaqDevice appDaqDevice in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (appDaqDevice.Device.Id == Device.Id)
                {
                    BriteZaCalibration lastBriteZaCalibration = _appInfrastructure.CalibrationsHelper.GetLastBriteZaCalibration(appDaqDevice.Device.SerialNumber, Sensor);
                    if (lastBriteZaCalibration != null)
                    {
                        BriteZaCalibrationDataViewModel briteZaCalibration = new BriteZaCalibrationDataViewModel(lastBriteZaCalibration, 0);
                        briteZaCalibration.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;
                        LastCalibration = briteZaCalibration;
                        LastCalibration.Comment += " - Imported";
                        // The same stored object is assigned again after the view model has been
                        // created from it.
                        LastCalibration.Calibration = lastBriteZaCalibration ;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps the unit's enum description in brackets, so a description of "µM" gives "(µM)".
        /// </summary>
        public string KnownUnitTitle
        {
            get
            {
                var unit = EnumHelper<SensorUnit>.GetEnumDescription(Sensor.Unit.ToString());
                return "(" + unit + ")";
            }
        }

        /// <summary>
        /// Stored on the model, not here. AddPoint and AddPointRedox read this value as the known
        /// value of the next point.
        /// </summary>
        public double Concentration
        {
            get
            {
                return _model.Concentration;
            }
            set
            {
                _model.Concentration = value;
                OnPropertyChanged(() => Concentration);
            }
        }

        /// <summary>
        /// Sulf and H2S share the H₂S label. Types not listed get an empty string, and the button
        /// is then hidden by CanCalculateConcentration.
        /// </summary>
        public string ConcentrationTableButtonText
        {
            get
            {
                switch (Sensor.Type)
                {
                    case Suite.Device.Enums.SensorType.N2O:
                        return "N₂O table.";
                    case Suite.Device.Enums.SensorType.Sulf:
                    case Suite.Device.Enums.SensorType.H2S:
                        return "H₂S table.";
                    case Suite.Device.Enums.SensorType.H2:
                        return "H₂ table.";
                    case Suite.Device.Enums.SensorType.O2:
                        return "O₂ table.";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Visible for exactly the types that get a label above; every other type is Hidden, not
        /// Collapsed, so it keeps its layout space.
        /// </summary>
        public Visibility CanCalculateConcentration
        {
            get
            {
                switch (Sensor.Type)
                {
                    case Suite.Device.Enums.SensorType.N2O:
                        return Visibility.Visible;
                    case Suite.Device.Enums.SensorType.H2:
                        return Visibility.Visible;
                    case Suite.Device.Enums.SensorType.Sulf:
                    case Suite.Device.Enums.SensorType.H2S:
                        return Visibility.Visible;
                    case Suite.Device.Enums.SensorType.O2:
                        return Visibility.Visible;
                    default:
                        return Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Turning this on clears all points and sets Concentration from the current temperature.
        /// Turning it off keeps the existing points and concentration.
        /// </summary>
        public bool UseOnePointCalibration
        {
            get
            {
                return useOnePointCalibration;
            }
            set
            {
                useOnePointCalibration = value;
                if (useOnePointCalibration)
                {
                    ClearAllPoints();
                    CalculateRedoxMv();
                }

                OnPropertyChanged(() => DisplayTemperatureEntry);
                OnPropertyChanged(() => UseOnePointCalibration);
            }
        }

        /// <summary>
        /// Evaluates a cubic in temperature and stores the result as the concentration. At 20 the
        /// terms are 0.136, 2.3032, 11.90832 and 437.972028, giving 0.136 - 2.3032 - 11.90832 +
        /// 437.972028 = 423.896508.
        /// </summary>
        private void CalculateRedoxMv()
        {
            var temp = Temperature;
            var temp3 = 0.000017 * Math.Pow(temp, 3.000000);
            var temp2 = 0.005758 * Math.Pow(temp, 2.00000);
            var temp1 = 0.595416 * temp;
            var temp0 = 437.972028;

            var result = temp3 - temp2 - temp1 + temp0;
            Concentration = result;
        }

        /// <summary>
        /// Visible only for redox sensors, which are the only ones AddPoint sends through the
        /// one-point redox path.
        /// </summary>
        public Visibility IsRedoxSensor
        {
            get
            {
                if (Sensor.Type == Suite.Device.Enums.SensorType.Redox)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Always Collapsed, even though UseOnePointCalibration raises a change for it.
        /// </summary>
        public Visibility DisplayTemperatureEntry
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        public ObservableCollection<CalibrationPoint> CalibrationPoints
        {
            get
            {
                return _calibrationPoints;
            }

            set
            {
                _calibrationPoints = value;
                OnPropertyChanged(() => CalibrationPoints);
            }
        }

        public ObservableCollection<CalibrationPoint> CalibrationLinePoints
        {
            get
            {
                return _calibrationLinePoints;
            }

            set
            {
                _calibrationLinePoints = value;
                OnPropertyChanged(() => CalibrationLinePoints);
            }
        }

        /// <summary>
        /// Refreshed every 500 ms by _timer outside Loaded mode. In Loaded mode it is read only
        /// when something else triggers the binding.
        /// </summary>
        public string SensorLastValue
        {
            get { return ValueConverter.SignalVisualValue(_model.Sensor.GetLastValue()); }
        }

        /// <summary>
        /// For light sensors the x axis holds -1 for off and 1 for on; other sensors show the known
        /// value in the sensor unit.
        /// </summary>
        public string ChartXTitle
        {
            get
            {
                if (Sensor.Type == Suite.Device.Enums.SensorType.Light)
                {
                    return "Light Off (-1), Light On (1)";
                }
                var unit = EnumHelper<SensorUnit>.GetEnumDescription(Sensor.Unit.ToString());
                return "Known Value (" + unit + ")";
            }
        }

        /// <summary>
        /// MinimumY and MaximumY bound the signal axis, while MinimumX and MaximumX bound the
        /// known-value axis. All four come from RecalculateMinMax.
        /// </summary>
        public double MinimumY
        {
            get
            {
                return _minimumY;
            }

            set
            {
                _minimumY = value;
                OnPropertyChanged(() => MinimumY);
            }
        }

        public double MaximumY
        {
            get
            {
                return _maximumY;
            }

            set
            {
                _maximumY = value;
                OnPropertyChanged(() => MaximumY);
            }
        }

        public double MinimumX
        {
            get
            {
                return _minimumX;
            }

            set
            {
                _minimumX = value;
                OnPropertyChanged(() => MinimumX);
            }
        }

        public double MaximumX
        {
            get
            {
                return _maximumX;
            }

            set
            {
                _maximumX = value;
                OnPropertyChanged(() => MaximumX);
            }
        }

        /// <summary>
        /// Shown and edited on the light view. ApplyLightSensorCalibration passes the current pair
        /// to the model.
        /// </summary>
        public double LightOnSignal
        {
            get
            {
                return _lightOnSignal;
            }

            set
            {
                _lightOnSignal = value;
                OnPropertyChanged(() => LightOnSignal);
            }
        }

        public double LightOffSignal
        {
            get
            {
                return _lightOffSignal;
            }

            set
            {
                _lightOffSignal = value;
                OnPropertyChanged(() => LightOffSignal);
            }
        }

        /// <summary>
        /// Has a write-only public setter. The view sets it before calling DeletePoint, which
        /// passes it to the model as is.
        /// </summary>
        public CalibrationPoint PointToDelete { private get; set; }

        /// <summary>
        /// All command properties are assigned once in the constructor. Several use Can methods
        /// that return false in Loaded mode.
        /// </summary>
        public ICommand OpenConcentrationWindowCommand { get; private set; }
        public ICommand AddPointCommand { get; private set; }
        public ICommand ClearAllPointsCommand { get; private set; }
        public ICommand ApplyCalibrationCommand { get; private set; }
        public ICommand CalibrateLightOnCommand { get; private set; }
        public ICommand CalibrateLightOffCommand { get; private set; }
        public ICommand ApplyLightSensorCalibrationCommand { get; private set; }

        /// <summary>
        /// Changed only by the LightSensorSpecific events wired in LoadCalibrationData, never by
        /// the calibrate commands.
        /// </summary>
        public bool IsLightOn
        {
            get
            {
                return _isLightOn;
            }
            private set
            {
                _isLightOn = value;
                OnPropertyChanged(nameof(IsLightOn));
            }
        }

        #region Not MVVM: Commands & Properties for secondary view.

        /// <summary>
        /// Created once in the constructor and reused as the content of the single RadWindow.
        /// </summary>
        private ConcentrationView ConcentrationView { get; }

        /// <summary>
        /// Appends the model's new point to the bound list, then rebuilds the fitted line and axis
        /// ranges.
        /// </summary>
        private void ModelOnPointAdded(object sender, PointEventArgs eventArgs)
        {
            CalibrationPoints.Add(eventArgs.Point);
            UpdateCalibrationLinePoints();
        }

        /// <summary>
        /// Clears the line, and when there are at least two points and a selected BriteZa
        /// calibration, adds two endpoints at the lowest and highest known value using Intercept +
        /// Slope × value. For known values 1, 5 and 3 with slope 2 and intercept 0.5, the endpoints
        /// are (1, 2.5) and (5, 10.5).
        /// </summary>
        private async void UpdateCalibrationLinePoints()
        {
            CalibrationLinePoints.Clear();
            // A line needs at least two points and a selected BriteZa calibration. Otherwise the
            // line stays empty, because it was cleared above.
            if (CalibrationPoints.Count >= 2)
            {
                if (_model.SelectedBriteZaCalibration != null)
                {
                    // Find lowest and highest concetration point
                    double min = CalibrationPoints[0].Concentration;
                    // Both bounds start at the first point's value, so the loop needs no sentinel
                    // and works with any sign.
                    double max = CalibrationPoints[0].Concentration;

                    foreach (var point in CalibrationPoints)
                    {
                        if (point.Concentration > max)
                        {
                            max = point.Concentration;
                        }

                        if (point.Concentration < min)
                        {
                            min = point.Concentration;
                        }
                    }

                    if (_model.SelectedBriteZaCalibration != null)
                    {
                        var cal = _model.SelectedBriteZaCalibration;
                        // The line comes from the selected calibration's coefficients, not from a
                        // fit of the displayed points, so it can lie away from them.
                        var testCalMin = cal.Intercept + (cal.Slope * min);
                        var testCalMax = cal.Intercept + (cal.Slope * max);

                        // Make first one, the min 
                        CalibrationLinePoints.Add(new CalibrationPoint()
                        {
                            Concentration = min,
                            Signal = testCalMin
                        });

                        CalibrationLinePoints.Add(new CalibrationPoint()
                        {
                            Concentration = max,
                            Signal = testCalMax
                        });
                    }
                }
            }

            // Runs even when the line was left empty, so the axes still follow the points.
            RecalculateMinMax();
        }

        /// <summary>
        /// Takes the range of signal and known value over CalibrationPoints, pads the signal range
        /// by 10 % and rounds it outward to whole numbers, and pads the known-value range by 5 %
        /// with rounding to 4 decimals. Signals 2 and 12 give 1 to 13; known values 0 and 10 give
        /// -0.5 to 10.5.
        /// </summary>
        private void RecalculateMinMax()
        {
            var maxSignal = 0.0;
            var minSignal = 0.0;
            var maxConc = 0.0;
            var minConc = 0.0;
            var index = 0;

            foreach (var cal in CalibrationPoints)
            {
                // The first point seeds all four bounds. The comparisons below then run on it too
                // without changing anything.
                if (index == 0)
                {
                    minSignal = maxSignal = cal.Signal;
                    minConc = maxConc = cal.Concentration;
                    index++;
                }

                var signal = cal.Signal;
                var conc = cal.Concentration;

                if (signal < minSignal)
                    minSignal = signal;

                if (signal > maxSignal)
                    maxSignal = signal;

                if (conc < minConc)
                    minConc = conc;

                if (conc > maxConc)
                    maxConc = conc;
            }

            // With no points all bounds stay 0. The equal-bounds checks below then widen both axes
            // to -1 through 1.
            var difSignal = Math.Abs(maxSignal - minSignal) * 0.1;
            minSignal = Math.Floor(minSignal - difSignal);
            maxSignal = Math.Ceiling(maxSignal + difSignal);

            var difConc = Math.Abs(maxConc - minConc) * 0.05;
            minConc = Math.Round(minConc - difConc, 4);
            maxConc = Math.Round(maxConc + difConc, 4);

            // A single signal of 5.3 already becomes 5 to 6 through floor and ceiling. Equal
            // bounds arise only for whole-number signals, so 5 becomes 4 to 6.
            if (minSignal.Equals(maxSignal))
            {
                minSignal--;
                maxSignal++;
            }

            // A single known value of 2 has zero padding, so both ends are 2 and are widened to 1
            // and 3.
            if (minConc.Equals(maxConc))
            {
                minConc--;
                maxConc++;
            }

            MinimumY = minSignal;
            MaximumY = maxSignal;
            MinimumX = minConc;
            MaximumX = maxConc;
        }

        /// <summary>
        /// Reloads the model's points after a calibration is retrieved.
        /// </summary>
        private void ModelOnCalibrationRetrieved(object sender, EventArgs eventArgs)
        {
            LoadCalibrationPoints();
        }

        /// <summary>
        /// Clears only the points. ClearAllPoints clears the line collection itself.
        /// </summary>
        private void ModelOnClearAllCalibrationPoints(object sender, EventArgs eventArgs)
        {
            CalibrationPoints.Clear();
        }

        /// <summary>
        /// Appends the model's points to whatever CalibrationPoints already holds; it does not
        /// clear first. Light sensors share one collection for points and line, and other sensors
        /// get their line rebuilt later on the dispatcher.
        /// </summary>
        private void LoadCalibrationPoints()
        {
            if (_model.CalibrationPoints != null)
            {
                // Load calibreation points for this specific sensor
                foreach (var point in _model.CalibrationPoints)
                {
                    CalibrationPoints.Add(point);
                }
                // After this assignment, points and line are one collection object, so later
                // additions show on both.
                if (_model.Sensor.Type == Suite.Device.Enums.SensorType.Light)
                {
                    // Calibration Line points are all light
                    CalibrationLinePoints = CalibrationPoints;
                }
                else
                {
                    // BeginInvoke queues the line rebuild behind the current dispatcher work. The
                    // RecalculateMinMax call below therefore runs first, using the points alone.
                    Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                  {
                      UpdateCalibrationLinePoints();
                  }), null);
                }
                RecalculateMinMax();
            }
        }

        /// <summary>
        /// Light sensors only wire the on and off events and read the stored signals. All other
        /// sensors build the temperature and pressure modes and the calibration list, and in Loaded
        /// mode they mark the stored selection.
        /// </summary>
        private void LoadCalibrationData()
        {
            if (_model.Sensor.Type == Suite.Device.Enums.SensorType.Light)
            {
                // The cast throws if a light sensor's SensorSpecific is not a LightSensorSpecific.
                LightSensorSpecific sensorSpecific = (LightSensorSpecific)_model.Sensor.SensorSpecific;
                sensorSpecific.LightToOnChanged += (a, c) => IsLightOn = true;
                sensorSpecific.LightToOffChanged += (a, c) => IsLightOn = false;

                // Both stored signals must be present. With only one of them, the properties keep
                // their default of 0.
                if (sensorSpecific.LightOnSignal.HasValue && sensorSpecific.LightOffSignal.HasValue)
                {
                    LightOnSignal = sensorSpecific.LightOnSignal.Value;
                    LightOffSignal = sensorSpecific.LightOffSignal.Value;
                }
            }
            else
            {
                UpdateTemperatureModes();
                UpdatePressureModes();

                Calibrations = new ObservableCollection<ICalibrationDataViewModel>(GetCalibations());

                if (_appInfrastructure.AppMode == AppMode.Loaded)
                {
                    SelectCalibration();
                }
            }
        }

        /// <summary>
        /// Looks up the calibration id stored for this experiment and sensor and marks every listed
        /// entry with that id as selected. It neither sets SelectedCalibration nor applies
        /// anything.
        /// </summary>
        private void SelectCalibration()
        {
            long experimentId = _appInfrastructure.ExperimentSettings.ExperimentId;
            ISensor sensor = Sensor;
            long id = _appInfrastructure.CalibrationsHelper.GetSelectedCalibrationId(experimentId, sensor);

            foreach (ICalibrationDataViewModel calibration in Calibrations)
            {
                if (calibration.Calibration.Id == id)
                {
                    calibration.WarnAboutSelection = false;
                    calibration.IsSelected = true;
                    calibration.WarnAboutSelection = true;
                }
            }
        }

        /// <summary>
        /// The check is on the exact type, so subclasses of BriteZaCalibration or
        /// TwoPointCalibration are skipped. A list of BriteZa, other, TwoPoint is numbered 1 and 2.
        /// </summary>
        private IEnumerable<ICalibrationDataViewModel> GetCalibations()
        {
            IList<ICalibrationDataViewModel> calibrations = new List<ICalibrationDataViewModel>();
            int i = 1;

            IList<ICalibration> calibrations1 = _model.Calibrations;
            if (calibrations1 != null)
            {
                foreach (ICalibration calibration in calibrations1)
                {
                    // Only BriteZaCalibration and TwoPointCalibration get list entries. Other types
                    // are skipped and do not use up a number.
                    if (calibration.GetType() == typeof(BriteZaCalibration))
                    {
                        BriteZaCalibrationDataViewModel newItem = new BriteZaCalibrationDataViewModel(calibration as BriteZaCalibration, i);
                        newItem.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;

                        calibrations.Add(newItem);
                        ++i;

                    }

                    if (calibration.GetType() == typeof(TwoPointCalibration))
                    {
                        BriteZaTwoPointCalibrationDataViewModel newItem = new BriteZaTwoPointCalibrationDataViewModel(calibration as TwoPointCalibration, i);
                        newItem.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;

                        calibrations.Add(newItem);
                        ++i;
                    }
                }
            }

            return calibrations;
        }

        /// <summary>
        /// Keeps PressureSensors in step with the devices. The constant entry is always present;
        /// device entries whose BriteZaMmm serial matches this device's serial are added; entries
        /// for devices that have gone are removed. A default is selected when nothing is.
        /// </summary>
        private void UpdatePressureModes()
        {
            if ((_model.Device != null) && (Device.GetType() == typeof(BriteZaMmm)))
            {
                // Check to see if our constant one exists, if not add it
                if (!PressureSensors.Any(x => x.Name == "Constant-user defined"))
                {
                    // The constant entry has no Device, so the removal loop below never removes
                    // it.
                    OptodePressureViewModel newCustomEntry =
                              new OptodePressureViewModel
                              {
                                  Name = "Constant-user defined",
                                  CalibrationType = OptodePressureViewModel.CalibrationTypes.Manual
                              };

                    // Add our customer constant
                    PressureSensors.Add(newCustomEntry);
                }

                // Get list of relevant devices?
                IEnumerable<AppDaqDevice> temperatureDevices = _appInfrastructure.DeviceManager.ExperimentDaqDevices.Where(s => s.Device is BriteZaMmm && (_model.Device as BriteZaMmm).SerialNumber == (s.Device as BriteZaMmm).SerialNumber);

                // Remove non existing and add newly found.
                for (int i = PressureSensors.Count - 1; i >= 0; i--)
                {
                    // Iterating backwards lets entries be removed without skipping the next one.
                    OptodePressureViewModel sensor = PressureSensors[i];
                    // The filtered device query is lazy, so it is evaluated again against the
                    // current experiment devices on every Any call.
                    if (sensor.Device != null && !temperatureDevices.Any(d => d.Device == sensor.Device))
                    {
                        PressureSensors.Remove(sensor);
                    }
                }

                foreach (AppDaqDevice device in temperatureDevices)
                {
                    if (!PressureSensors.Any(x => x.Device == device.Device))
                    {
                        OptodePressureViewModel newOptodePressureViewModel =
                            new OptodePressureViewModel
                            {
                                Name = $"{device.Device.Name}",
                                Device = device.Device,
                                CalibrationType = OptodePressureViewModel.CalibrationTypes.Sensor
                            };
                        PressureSensors.Add(newOptodePressureViewModel);
                    }
                }
                if (OptodeSelectedPressureMode == null)
                {
                    // Picks the last entry. The constant entry is added first and device entries
                    // after it, so a matching device becomes the default when one exists.
                    OptodeSelectedPressureMode = PressureSensors[PressureSensors.Count - 1];
                }
            }
        }

        /// <summary>
        /// Keeps TemperatureSensors in step with the experiment's calibrated temperature sensors.
        /// The constant entry is always kept, sensors that are no longer present or calibrated are
        /// dropped, and new ones are added as Sensor entries for optode-calibrated sensors and as
        /// External entries otherwise.
        /// </summary>
        private void UpdateTemperatureModes()
        {
            if ((_model.Device != null) && (Device.GetType() == typeof(BriteZaMmm)))
            {
                // Check to see if our constant one exists, if not add it
                if (!TemperatureSensors.Any(x => x.Name == "Constant-user defined"))
                {
                    OptodeTemperatureViewModel newCustomEntry =
                              new OptodeTemperatureViewModel
                              {
                                  Name = "Constant-user defined",
                                  CalibrationType = OptodeTemperatureViewModel.CalibrationTypes.Manual
                              };

                    // Add our customer constant
                    TemperatureSensors.Add(newCustomEntry);
                }

                // Get list of relevant devices?
                IEnumerable<ISensor> temperatureDevices = _appInfrastructure.DeviceManager.ExperimentSensors.Where(s => s.Type == Suite.Device.Enums.SensorType.Temperature && _appInfrastructure.CalibrationsHelper.IsCalibrated(s));

                // Remove non existing and add newly found.
                for (int i = TemperatureSensors.Count - 1; i >= 0; i--)
                {
                    OptodeTemperatureViewModel sensor = TemperatureSensors[i];
                    // The constant entry has no Sensor, so it survives. A sensor that loses its
                    // calibration is removed here on the next refresh.
                    if (sensor.Sensor != null && !temperatureDevices.Contains(sensor.Sensor))
                    {
                        TemperatureSensors.Remove(sensor);
                    }
                }

                foreach (ISensor device in temperatureDevices)
                {
                    if (!TemperatureSensors.Any(x => x.Sensor == device))
                    {
                        OptodeTemperatureViewModel newOptodeTemperatureViewModel =
                            new OptodeTemperatureViewModel
                            {
                                Name = device.Name,
                                Sensor = device,
                                CalibrationType = Sensor.CalibrationType == CalibrationType.Optode
                                               ? OptodeTemperatureViewModel.CalibrationTypes.Sensor
                                               : OptodeTemperatureViewModel.CalibrationTypes.External
                            };
                        TemperatureSensors.Add(newOptodeTemperatureViewModel);
                    }
                }
                if (OptodeSelectedTemperatureMode == null)
                {
                    // Index 0 is the constant entry when the list started empty, so manual
                    // temperature is the default. The setter also logs the change as a comment.
                    OptodeSelectedTemperatureMode = TemperatureSensors[0];
                }
            }
        }

        /// <summary>
        /// Passes a copy of the current points, so later edits to CalibrationPoints do not reach
        /// what the model received.
        /// </summary>
        public void UpdateCalibrationData(ICalibration calibration)
        {
            _model.UpdateCalibrationComment(calibration, new List<CalibrationPoint>(CalibrationPoints));
        }

        /// <summary>
        /// Sets the header for the sensor type and shows ConcentrationView as a modal, topmost
        /// dialog owned by the active window. The concentration the user confirms is copied into
        /// Concentration.
        /// </summary>
        private void OpenConcentrationWindow()
        {
            switch (Sensor.Type)
            {
                case Suite.Device.Enums.SensorType.H2:
                    _radWindow.Header = _radWindow.Header = "Get H₂ value";
                    break;
                case Suite.Device.Enums.SensorType.Sulf:
                case Suite.Device.Enums.SensorType.H2S:
                    _radWindow.Header = _radWindow.Header = "Get H₂S value";
                    break;
                case Suite.Device.Enums.SensorType.N2O:
                    _radWindow.Header = _radWindow.Header = "Get N₂O value";
                    break;
                case Suite.Device.Enums.SensorType.O2:
                    _radWindow.Header = _radWindow.Header = "Get O₂ value";
                    break;
                default:
                    _radWindow.Header = _radWindow.Header = "";
                    break;
            }

            _radWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            _radWindow.ResizeMode = System.Windows.ResizeMode.NoResize;
            _radWindow.Content = ConcentrationView;
            // SingleOrDefault gives null when no window is active and throws when more than one
            // reports itself active.
            _radWindow.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            _radWindow.IsTopmost = true;

            // Outer border
            _radWindow.BorderThickness = new System.Windows.Thickness(2);
            _radWindow.BorderBrush = new System.Windows.Media.SolidColorBrush(
                System.Windows.Media.Color.FromRgb(0, 0, 0));

            // The same ConcentrationViewModel is reused, so each opening adds another pair of
            // CloseWindow and SetConcentration handlers while the earlier ones stay attached.
            ConcentrationViewModel model = (ConcentrationViewModel)ConcentrationView.DataContext;
            model.SetUnits(_model.Sensor.Unit);

            model.SetCalculatorType(_model.Sensor.Type.ToCalculatorType());
            model.UpdateConcentration();

            model.CloseWindow += (a, c) => _radWindow.Close();

            model.SetConcentration += (a, c) =>
            {
                Concentration = model.Concentration;
                _radWindow.Close();
            };

            // ShowDialog blocks until the window closes, which happens through the CloseWindow or
            // SetConcentration handlers.
            _radWindow.ShowDialog();
        }

        private void AddPoint()
        {
            // Only redox sensors in one-point mode record the temperature with the point. Every
            // other sensor records the concentration alone.
            if (Sensor.Type == Suite.Device.Enums.SensorType.Redox && UseOnePointCalibration == true)
            {
                _model.AddPointRedox(Concentration, Temperature);
                return;
            }
            _model.AddPoint(Concentration);
        }

        private bool CanAddPoint(object obj)
        {
            if (_appInfrastructure.AppMode == AppMode.Loaded)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The model deletes the point first, then the bound list is replaced with a fresh copy of
        /// the model's points and the line is rebuilt.
        /// </summary>
        public void DeletePoint()
        {
            _model.DeletePoint(PointToDelete);
            CalibrationPoints = new ObservableCollection<CalibrationPoint>(_model.CalibrationPoints);
            UpdateCalibrationLinePoints();
        }

        private void LoadSelectedCalibrationPoints()
        {
            if (SelectedCalibration != null)
            {
                // A two-point calibration casts to null here, and the model receives null.
                _model.LoadSelectedCalibrationPoints(SelectedCalibration.Calibration as BriteZaCalibration);
                CalibrationPoints = new ObservableCollection<CalibrationPoint>(_model.CalibrationPoints);
                UpdateCalibrationLinePoints();
            }
        }

        /// <summary>
        /// Copies pressure, temperature and salinity onto the sensor, saves the points as a new
        /// calibration and registers its id. It then wraps the model's selected calibration, lists
        /// and selects it with warnings off, applies it, queues an experiment recalculation and
        /// finally turns warnings back on.
        /// </summary>
        private void ApplyNewCalibration()
        {
            // SALINITY and CUSTOM sensors keep their existing calibration pressure, temperature
            // and salinity. The pressure is the facet's manual value truncated to int.
            if ((_model.Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY &&
                (_model.Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.CUSTOM)
            {
                (_model.Sensor as BriteZaMmmSensor).CalibrationPressure = (int)(Sensor as SwBriteZaMmmSensor)._calibrationFacet.ManualPressureValue;
                (_model.Sensor as BriteZaMmmSensor).CalibrationTemp = _temperature;
                (_model.Sensor as BriteZaMmmSensor).Salinity = Salinity;
            }

            // Save the model (the order of these is important!)
            long id = _model.SaveNewCalibration();

            // Select the calibration in the sensor. This is performed since calibrations are only written to the databse at the end of the experiment
            _model.AddCalibration(id);

            // A BriteZaCalibration goes to the first branch. Anything else is treated as a
            // TwoPointCalibration through _model.SelectedCalibration.
            if (_model.SelectedBriteZaCalibration?.GetType() == typeof(BriteZaCalibration))
            {
                // A selected BriteZaCalibration takes this branch; a null one takes the two-point
                // branch below.
                BriteZaCalibration selected = _model.SelectedBriteZaCalibration;
                // The sensor's salinity is truncated and stored on the calibration, so the saved
                // record carries it.
                _model.SelectedBriteZaCalibration.Salinity = (int)(_model.Sensor as BriteZaMmmSensor).Salinity;

                long cid = selected.Id;
                // The entry number is the database id cast to int, not the list position used by
                // GetCalibations.
                SelectedCalibration = new BriteZaCalibrationDataViewModel(_model.SelectedBriteZaCalibration, (int)cid);
                SelectedCalibration.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;

                Calibrations.Add(SelectedCalibration);
                SelectedCalibration.WarnAboutSelection = false;
                SelectedCalibration.IsSelected = true;
                SelectedCalibration.Calibration = SelectedCalibration.Calibration as BriteZaCalibration;
            }
            else
            {
                long id2 = _model.SelectedCalibration.Id;
                SelectedCalibration = new BriteZaTwoPointCalibrationDataViewModel(_model.SelectedCalibration, (int)id2);
                SelectedCalibration.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;

                Calibrations.Add(SelectedCalibration);
                SelectedCalibration.WarnAboutSelection = false;
                SelectedCalibration.IsSelected = true;
                SelectedCalibration.Calibration = SelectedCalibration.Calibration as TwoPointCalibration;
            }

            ApplyOldCalibration();

            // BeginInvoke queues the recalculation, so it runs after this method returns and after
            // ApplyOldCalibration has set the model's selections.
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                // Update the experiment with the calibration
                _model.RecalibrateExperiment();
            }), null);

            // Warnings are restored only after ApplyOldCalibration, so the selection and the
            // application above happen with warnings off.
            SelectedCalibration.WarnAboutSelection = true;
            OnPropertyChanged(() => IsCalibrated);
        }

        /// <summary>
        /// Needs a selected BriteZa calibration and at least two points with different known
        /// values. Known values 5 and 5 give false; 5 and 10 give true. Always false in Loaded
        /// mode.
        /// </summary>
        private bool CanApplyCalibration(object obj)
        {
            if (_appInfrastructure.AppMode == AppMode.Loaded)
            {
                return false;
            }

            if (_model.SelectedBriteZaCalibration != null && CalibrationPoints != null && CalibrationPoints.Count >= 2)
            {
                double val = CalibrationPoints.First().Concentration;
                return !CalibrationPoints.All(x => x.Concentration == val);
            }
            return false;
        }

        protected override void ApplyOldCalibration()
        {
            // SelectedCalibration must be set and must hold a BriteZaCalibration, otherwise this
            // method throws. Two-point calibrations never reach ApplyCalibration here.
            BriteZaCalibration temp = SelectedCalibration.Calibration as BriteZaCalibration;
            // Also reached when the selected entry holds a TwoPointCalibration, because the as
            // cast then yields null.
            if (temp == null)
            {
                throw new ArgumentNullException(nameof(temp));
            }
            if (temp.Points != null)
            {
                // The calibration's points are appended to the model's current list, not
                // substituted for it.
                _model.CalibrationPoints.AddRange(temp.Points);
            }

            // Dispatcher.Invoke blocks until the model has applied the calibration, so the points
            // reload below sees the applied state.
            Application.Current.Dispatcher.Invoke(new Action(async () =>
            {
                // Update the experiment with the calibration
                _model.ApplyCalibration(temp);
            }));

            // The grid is reloaded only when the calibration carries points; otherwise the bound
            // list keeps its previous contents.
            if (temp != null && temp.Points != null)
            {
                // Populate the calibration points grid with the calibration points for this reinstated calibration.
                LoadSelectedCalibrationPoints();
            }

            // At most one of these two can be non-null, because one object cannot be both
            // calibration types.
            _model.SelectedBriteZaCalibration = SelectedCalibration.Calibration as BriteZaCalibration;
            _model.SelectedCalibration = SelectedCalibration.Calibration as TwoPointCalibration;

            // PH and SALINITY sensors register the BriteZa calibration as selected. All other types
            // register the two-point one, which is null for a BriteZaCalibration, so their comment
            // then shows an empty id.
            if ((_model.Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.electrochemical || (_model.Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.SALINITY )
            {
                // Dispatcher.CurrentDispatcher belongs to the calling thread, so the comment below
                // is sent right away on that thread rather than being marshalled elsewhere.
                _appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, _model.SelectedBriteZaCalibration);

                // Save the calibration in the commentary
                Dispatcher.CurrentDispatcher.Invoke(() => _appInfrastructure.Messenger.Send<MsgAddComment>(new MsgAddComment(SteadyClock.Now, (Sensor.Name + ": Applied calibration " + _model.SelectedBriteZaCalibration.Id), CommentType.Calibration)));

                Application.Current.Dispatcher.Invoke(new Action(async () =>
                {
                    // Received by CalibrationChanged in every view model of this kind that
                    // registered, which then refreshes its temperature modes.
                    _appInfrastructure.Messenger.Send(new MsgCalibrationChanged());
                }));
            }
            else
            {
                // Calibrations applied from this branch are registered through
                // _model.SelectedCalibration, and the comment text uses its Id when it has one.
                _appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, _model.SelectedCalibration);

                Application.Current.Dispatcher.Invoke(new Action(async () =>
                {
                    // Save the calibration in the commentary
                    _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, (Sensor.Name + ": Applied calibration " + _model.SelectedCalibration?.Id), CommentType.Calibration));
                    // The title and calibrated-state properties are refreshed on the UI thread
                    // only in this branch.
                    OnPropertyChanged(() => ChartXTitle);
                    OnPropertyChanged(() => KnownUnitTitle);
                    OnPropertyChanged(() => IsCalibrated);
                }));
            }
        }

        /// <summary>
        /// Clears the model's points and the fitted line. Outside Loaded mode, calibrating is
        /// allowed again when nothing is selected, when the selected calibration's unit description
        /// matches the sensor's unit, or when the model has no points left.
        /// </summary>
        private void ClearAllPoints()
        {
            _model.ClearPoints();
            CalibrationLinePoints.Clear();

            if (_appInfrastructure.AppMode != AppMode.Loaded)
            {
                string sensorUnit = Suite.Infrastructure.Helpers.SensorsHelper.GetSensorUnits(Sensor);
                if (SelectedCalibration != null)
                {
                    // The unit text is compared as a plain string. A calibration saved in another
                    // unit keeps calibrating blocked until every point is gone.
                    if (EnumHelper<SensorUnit>.GetEnumDescription(SelectedCalibration.Calibration.Unit.ToString()) == sensorUnit || _model.CalibrationPoints.Count == 0)
                    {
                        IsCalibratingAllowed = true;
                    }
                }
                else
                {
                    IsCalibratingAllowed = true;
                }
            }
        }

        private void ApplyLightSensorCalibration()
        {
            // Sends the current on and off signals to the model, then refreshes IsCalibrated.
            _model.ApplyLightSensorCalibration(LightOnSignal, LightOffSignal);
            OnPropertyChanged(() => IsCalibrated);
        }

        private bool CanApplyLightSensorCalibration(object obj)
        {
            // The model alone decides whether the light calibration can be applied.
            return _model.CanApplyLightSensorCalibration;
        }

        /// <summary>
        /// Copies both stored signals when both exist, rebuilds the point collections from the
        /// model and raises both signal properties again.
        /// </summary>
        private void ModelOnLightCalibrationChanged(object sender, EventArgs eventArgs)
        {
            LightSensorSpecific sensorSpecific = (LightSensorSpecific)_model.Sensor.SensorSpecific;
            if (sensorSpecific.LightOnSignal.HasValue && sensorSpecific.LightOffSignal.HasValue)
            {
                LightOnSignal = sensorSpecific.LightOnSignal.Value;
                LightOffSignal = sensorSpecific.LightOffSignal.Value;
            }
            UpdateLightCalibrationPoints();
            OnPropertyChanged(() => LightOnSignal);
            OnPropertyChanged(() => LightOffSignal);
        }

        private void UpdateLightCalibrationPoints()
        {
            // Points and line become one new collection object, so the light chart shows the
            // points themselves as the line.
            CalibrationLinePoints = CalibrationPoints = new ObservableCollection<CalibrationPoint>(); ;
            foreach (CalibrationPoint model in _model.CalibrationPoints)
            {
                // Only Time, Concentration and Signal are copied into each new point.
                CalibrationPoint point = new CalibrationPoint()
                {
                    Time = model.Time,
                    Concentration = model.Concentration,
                    Signal = model.Signal
                };

                CalibrationPoints.Add(point);
            }

            RecalculateMinMax();
        }

        private void CalibrateLightOff()
        {
            // The model measures and returns the signal, which becomes the bound value for later
            // application.
            LightOffSignal = _model.CalibrateLightOff();
        }

        private void CalibrateLightOn()
        {
            LightOnSignal = _model.CalibrateLightOn();
        }

        private bool CanCalibrateLight(object obj)
        {
            if (_appInfrastructure.AppMode == AppMode.Loaded)
            {
                return false;
            }
            return true;
        }
        private void AppInfrastructureOnCloseExperiment(object sender, EventArgs eventArgs)
        {
            // The null-conditional stops handle Loaded mode, where no timer was created. The
            // timers are only stopped here, and their tick handlers stay attached.
            _timer?.Stop();
            _updateFirestingStatusTimer?.Stop();
            _updatePressureStatusTimer?.Stop();
        }
        /// <summary>
        /// Refreshes SensorLastValue every 500 ms. It is null in Loaded mode.
        /// </summary>
        private readonly Timer _timer;

        /// <summary>
        /// This and the other column flags below test DeviceType, whereas
        /// ShowCalibrationPressureColumn and ShowTemperatureAndPressureSettings test the exact
        /// BriteZaMmm type.
        /// </summary>
        public bool ShowCalibrationPolarisationColumn
        {
            get
            {
                if (Device.DeviceType == DeviceType.BriteZaMultimeter &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY)
                {
                    return true;
                }
                else
                {
                    return false;
                }
                  
            }
        }

        public bool ShowCalibrationGainColumn
        {
            get
            {
                if (Device.DeviceType == DeviceType.BriteZaMultimeter &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY)
                {
                    return true;
                }
                else
                {
                    return false;
                }
                  
            }
        }

        /// <summary>
        /// Visible for the same sensor types that get a concentration table button, and only on
        /// BriteZa multimeters.
        /// </summary>
        public Visibility ShowSalinitySettings
        {
            get
            {
                if (Device.DeviceType == DeviceType.BriteZaMultimeter)
                {
                    if (Sensor.Type == Suite.Device.Enums.SensorType.H2 || Sensor.Type == Suite.Device.Enums.SensorType.Sulf || Sensor.Type == Suite.Device.Enums.SensorType.H2S
                       || Sensor.Type == Suite.Device.Enums.SensorType.N2O || Sensor.Type == Suite.Device.Enums.SensorType.O2)
                    {
                        return Visibility.Visible;
                    }
                }
                return Visibility.Collapsed;
            }
        }

        public bool ShowCalibrationTempCompensationANumberColumn
        {
            get
            {
                if (Device.DeviceType == DeviceType.BriteZaMultimeter &&
                                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY)
                {
                    return true;
                }
                else
                {
                    return false;
                }
                     
            }
        }

        public bool ShowCalibrationTemperatureColumn
        {
            get
            {
                if (Device.DeviceType == DeviceType.BriteZaMultimeter &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY)
                {
                    return true;
                }
                else
                {
                    return false;
                }
                     
            }
        }

        /// <summary>
        /// Uses the same type list as ShowSalinitySettings, so the salinity column and the salinity
        /// input appear together.
        /// </summary>
        public bool ShowCalibrationSalinityColumn
        {
            get
            {
                if (Device.DeviceType == DeviceType.BriteZaMultimeter)
                {
                    if (Sensor.Type == Suite.Device.Enums.SensorType.H2 || Sensor.Type == Suite.Device.Enums.SensorType.Sulf || Sensor.Type == Suite.Device.Enums.SensorType.H2S
                        || Sensor.Type == Suite.Device.Enums.SensorType.N2O || Sensor.Type == Suite.Device.Enums.SensorType.O2)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Always hidden, whatever the device or sensor.
        /// </summary>
        public bool ShowCalibrationRelativeHumidityColumn
        {
            get
            {
                return false;
            }
        }

        public bool ShowSensorSerialNumberColumn
        {
            get
            {
                if (Device.DeviceType == DeviceType.BriteZaMultimeter &&
                                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY )
                {
                    return true;
                }
                else
                {
                    return false;
                }
                     
                      
            }
        }

        public bool ShowCalibrationPressureColumn
        {
            get
            {
                if (Device.GetType() == typeof(BriteZaMmm) &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public Visibility ShowTemperatureAndPressureSettings
        {
            get
            {
                if (Device.GetType() == typeof(BriteZaMmm) &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.SALINITY)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Depends on the device type only; the pressure facet write in FirestingPressure
        /// additionally excludes some sensor types.
        /// </summary>
        public bool ShowManualPressureCtrl
        {
            get
            {
                if(Device.GetType() == typeof(BriteZaMmm))
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsManualTemp
        {
            get
            {
                return _isManualCalibration;
            }
            set
            {
                _isManualCalibration = value;
                OnPropertyChanged(() => IsManualTemp);
            }
        }

        public bool IsManualPressure
        {
            get
            {
                return _isManualPressure;
            }
            set
            {
                _isManualPressure = value;
                OnPropertyChanged(() => IsManualPressure);
            }
        }

        /// <summary>
        /// Also written each second by UpdateOptodeStatus when a source sensor is selected. Each
        /// write goes to the model and, in one-point mode, recomputes Concentration.
        /// </summary>
        public double Temperature
        {
            get
            {
                return _temperature;
            }
            set
            {
                _temperature = value;
                _model.Temperature = _temperature;
                OnPropertyChanged(() => Temperature);

                if (useOnePointCalibration)
                {
                    CalculateRedoxMv();
                }
            }
        }

        /// <summary>
        /// A changed value is logged as a calibration comment before it is stored; setting null
        /// logs an empty name. IsManualTemp follows the entry's name only when the new value is not
        /// null.
        /// </summary>
        public OptodeTemperatureViewModel OptodeSelectedTemperatureMode
        {
            get
            {
                return _optodeSelectedTemperatureMode;
            }
            set
            {
                if (_optodeSelectedTemperatureMode != value)
                {
                    _appInfrastructure.Messenger.Send<MsgAddComment>(new MsgAddComment(SteadyClock.Now, Sensor.Name + ": Temperature mode changed to: " + value?.Name
                        ,CommentType.Calibration));
                             
                    _optodeSelectedTemperatureMode = value;
                    if (_optodeSelectedTemperatureMode != null)
                    {
                        IsManualTemp = (_optodeSelectedTemperatureMode.Name == "Constant-user defined")
                            ? true : false;
                    }
                        
                    _model.OptodeSelectedTemperatureMode = _optodeSelectedTemperatureMode;
                    OnPropertyChanged(() => OptodeSelectedTemperatureMode);

                }
            }
        }

        public OptodePressureViewModel OptodeSelectedPressureMode
        {
            get
            {
                return _optodeSelectedPressureMode;
            }

            set
            {
                // Null is ignored, so once a pressure mode is selected it can only be replaced,
                // never cleared.
                if (value == null)
                    return;

                if (_optodeSelectedPressureMode != value)
                {
                    _optodeSelectedPressureMode = value;

                    if (_optodeSelectedPressureMode != null)
                    {
                        IsManualPressure = (_optodeSelectedPressureMode.Name == "Constant-user defined") 
                            ? true : false;
                    }
                    
                    // Pressure changes are logged under CommentType.Instruments, unlike
                    // temperature changes, which are logged under CommentType.Calibration.
                    _appInfrastructure.Messenger.Send<MsgAddComment>(new MsgAddComment(SteadyClock.Now, Sensor.Name + ": Pressure mode changed to: " + value.Name, CommentType.Instruments));
                    OnPropertyChanged(() => OptodeSelectedPressureMode);
                }
            }
        }

        /// <summary>
        /// Both lists are filled and pruned by UpdateTemperatureModes and UpdatePressureModes.
        /// Their setters do not raise change notification, so a replaced list is not seen by
        /// existing bindings.
        /// </summary>
        public ObservableCollection<OptodeTemperatureViewModel> TemperatureSensors { get; set; }
        public ObservableCollection<OptodePressureViewModel> PressureSensors { get; set; }

        #endregion Not MVVM: Commands & Properties for secondary view
    }
}
