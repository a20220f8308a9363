/*
 * Drives a nitrate calibration screen for a BriteZa multimeter sensor. It mirrors the model's
 * calibration points and its three fit curves, lets the user add, delete and clear points,
 * switches between lab, field, and field-with-interference modes, and saves or applies
 * calibrations. The constructor wires model events and messenger registrations, builds the
 * commands, and loads the stored calibrations and points. Outside Loaded (data review) mode it
 * also starts timers that push temperature and pressure into the calibration facet. A mode switch
 * goes through DisplayLabCalibration, which sets the sensor's NewLogCalibrationType and broadcasts
 * the choice; the fit getters read that type to pick which fit result to show.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.FirestingV2;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Converters;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Calibration.Events;
using Suite.Module.Calibration.Helpers;
using Suite.Module.Calibration.Models;
using Suite.Module.Calibration.ViewModels.DataViewModels;
using Suite.Module.Calibration.Views;
using Suite.Module.BriteZa.Dashboard.Views;
using Suite.Utilities;
using Suite.Utilities.Helpers;
using Telerik.Windows.Controls;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Calibration.ViewModels
{
    /// <summary>
    /// Many members cast Sensor or _model.Sensor to SwBriteZaMmmSensor or BriteZaMmmSensor with
    /// "as" and then use the result directly, so this view model expects the sensor to be one of
    /// those types.
    /// </summary>
    public class SensorBriteZaNitrateCalibrationViewModel : ACalibrationViewModel
    {
        // Datapoints Dialog bool display
        private bool DisplayPointsCaution = true;

        /// <summary>
        /// Backing field for IsManualPressure; the OptodeSelectedPressureMode setter makes it true
        /// exactly when the chosen pressure source is the "Constant-user defined" entry.
        /// </summary>
        private bool _isManualPressure;

        /// <summary>
        /// Backing field for Temperature; the setter also copies it to _model.Temperature, and
        /// ApplyNewCalibration stores it on the sensor as CalibrationTemp. The constructor starts
        /// it at 20.
        /// </summary>
        private double _temperature;

        /// <summary>
        /// Backing field for IsManualTemp; the OptodeSelectedTemperatureMode setter sets it from
        /// whether the chosen source is the "Constant-user defined" entry.
        /// </summary>
        private bool _isManualCalibration;

        /// <summary>
        /// Chosen temperature source; stays null until UpdateTemperatureModes selects the first
        /// list entry, and UpdateOptodeStatus returns early while it is null.
        /// </summary>
        private OptodeTemperatureViewModel _optodeSelectedTemperatureMode;

        /// <summary>
        /// Chosen pressure source; its setter ignores null, so once UpdatePressureModes fills it,
        /// it never goes back to null.
        /// </summary>
        private OptodePressureViewModel _optodeSelectedPressureMode;

        /// <summary>
        /// Pressure shown on screen; the constructor starts it at 1013, and UpdatePressureStatus
        /// overwrites it every second whenever a sensor-backed pressure source is chosen.
        /// </summary>
        private double _firestingPressure;

        /// <summary>
        /// Held as an int, so the Salinity setter drops the fraction of any double it receives.
        /// </summary>
        private int _salinity;

        /// <summary>
        /// Both timers are created only outside Loaded mode and stay null otherwise, which is why
        /// AppInfrastructureOnCloseExperiment stops them with null-conditional calls.
        /// </summary>
        private readonly DispatcherTimer _updateFirestingStatusTimer;
        private readonly DispatcherTimer _updatePressureStatusTimer;

        /// <summary>
        /// Created once from Sensor in the constructor; the "as" cast leaves it null if the created
        /// facet does not implement ITwoPointCalibrationFacet. The timer ticks write temperature
        /// and pressure into it.
        /// </summary>
        private ITwoPointCalibrationFacet _facet;

        /// <summary>
        /// Nitrate Log/Lab Button to stop reinitializing dialoge panel
        /// </summary>
        bool displayLabCalibration = true;

        private readonly IAppInfrastructure _appInfrastructure;

        /// <summary>
        /// Owns the point list, the three fit curves, the fit results and the selected calibration;
        /// most properties here read or write through it.
        /// </summary>
        private readonly SensorBriteZaNitrateCalibrationModel _model;

        /// <summary>
        /// View-side list of points; it is appended to from the model on load and on PointAdded,
        /// and replaced wholesale after a delete or after loading a selected calibration's points.
        /// </summary>
        private ObservableCollection<NitrateCalibrationPoint> _calibrationPoints;

        private ObservableCollection<CalibrationPoint> _model2Curve;

        private ObservableCollection<CalibrationPoint> _model3Curve;

        private ObservableCollection<CalibrationPoint> _model1Curve;

        /// <summary>
        /// Holds just two points, the ends of the straight line drawn from the selected
        /// calibration's intercept and slope; light sensors instead share the CalibrationPoints
        /// instance.
        /// </summary>
        private ObservableCollection<NitrateCalibrationPoint> _calibrationLinePoints;

        /// <summary>
        /// Axis limits for the chart, all four written together by RecalculateMinMax.
        /// </summary>
        private double _minimumY;

        private double _maximumY;

        private double _minimumX;

        private double _maximumX;

        /// <summary>
        /// One window instance reused for every opening of the concentration calculator.
        /// </summary>
        private readonly RadWindow _radWindow = new RadWindow();

        /// <summary>
        /// Ticks every 500 ms and raises a change for SensorLastValue so the live reading on screen
        /// is re-read; created only outside Loaded mode.
        /// </summary>
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// The order below matters: model events and curves are wired first, then commands and the
        /// facet, then the collections that LoadCalibrationData and LoadCalibrationPoints fill,
        /// then the timers and, for BriteZaMmm devices, the stored factory, field and local
        /// calibrations and the choice of the newest one.
        /// </summary>
        public SensorBriteZaNitrateCalibrationViewModel(IAppInfrastructure appInfrastructure,
            SensorBriteZaNitrateCalibrationModel model)
            : base(appInfrastructure, model)
        {
            _model = model;
            _appInfrastructure = appInfrastructure;

            // PointAdded appends to the view's point list, CalibrationRetrieved reloads points
            // from the model, and ClearAllCalibrationPoints empties the view list.
            _model.PointAdded += ModelOnPointAdded;
            _model.CalibrationRetrieved += ModelOnCalibrationRetrieved;
            _model.ClearAllCalibrationPoints += ModelOnClearAllCalibrationPoints;

            // Stops the three timers when the experiment closes.
            _appInfrastructure.CloseExperiment += AppInfrastructureOnCloseExperiment;

            // Points model 1
            _model.Model1CurveChanged += OnModel1CurveChanged;
            _model1Curve = new ObservableCollection<CalibrationPoint>();

            // A curve is drawn at start-up only when the stored selected calibration has the type
            // that owns that curve; this throws if SelectedBriteZaCalibration is null while the
            // curve has points.
            if (_model.Model1Curve.Any()
                && _model.SelectedBriteZaCalibration.Calibration_type == (int) CalibrationType.Uinterference)
            {
                UpdateModel1Curve();
            }


            // Points model 2
            _model.Model2CurveChanged += OnModel2CurveChanged;
            _model2Curve = new ObservableCollection<CalibrationPoint>();

            if (_model.Model2Curve.Any()
                && _model.SelectedBriteZaCalibration.Calibration_type == (int) CalibrationType.MultiPoint)
            {
                UpdateModel2Curve();
            }

            // Points model 3
            _model.Model3CurveChanged += OnModel3CurveChanged;
            _model3Curve = new ObservableCollection<CalibrationPoint>();

            if (_model.Model3Curve.Any()
                && _model.SelectedBriteZaCalibration.Calibration_type == (int) CalibrationType.NitrateNewMultiPoint)
            {
                UpdateModel3Curve();
            }


            // Device-changed messages can refresh the field calibration for this device and
            // channel. This view model also receives its own MsgChangeNitrateSensorCalibration
            // broadcasts from DisplayLabCalibration.
            _appInfrastructure.Messenger.Register<MsgDeviceChanged>(this, onDeviceChanged);
            _appInfrastructure.Messenger.Register<MsgChangeNitrateSensorCalibration>(this,
                onNitrateCalibrationChanged);

            OpenSettingsCommand = new RelayCommand(param => OpenBriteZaSettings());
            CloseCalibrationViewCommand = new RelayCommand(param => CloseCalibrationView());
            OpenConcentrationWindowCommand = new RelayCommand(param => OpenConcentrationWindow());
            // AddPoint and ApplyCalibration carry can-execute checks that disable them in Loaded
            // mode; applying also needs enough distinct points, as decided by CanApplyCalibration.
            AddPointCommand = new RelayCommand(param => AddPoint(), CanAddPoint);
            ApplyCalibrationCommand = new RelayCommand(param => ApplyNewCalibration(), CanApplyCalibration);
            ClearAllPointsCommand = new RelayCommand(param => ClearAllPoints());

            _facet = Sensor.CreateCalibrationFacet() as ITwoPointCalibrationFacet;


            // Set through the properties, so the Temperature setter also updates the model and the
            // FirestingPressure setter may write the facet's ManualPressureValue.
            Temperature = 20;
            FirestingPressure = 1013;

            // Both lists must exist before LoadCalibrationPoints and ModelOnPointAdded add to
            // them.
            CalibrationPoints = new ObservableCollection<NitrateCalibrationPoint>();
            CalibrationLinePoints = new ObservableCollection<NitrateCalibrationPoint>();

            //Always set Use interference to true or BriteZa doesn't calc Temp Comp
            (Sensor as SwBriteZaMmmSensor).UseInterferenceCompensation = true;

            // Must exist before LoadCalibrationData, because UpdateTemperatureModes and
            // UpdatePressureModes query and fill them.
            TemperatureSensors = new ObservableCollection<OptodeTemperatureViewModel>();
            PressureSensors = new ObservableCollection<OptodePressureViewModel>();

            // The calibration list and the source lists are built first, then the points are
            // loaded, which also schedules the line update; last, a Reconfigured handler is
            // attached to each experiment sensor present now.
            LoadCalibrationData();
            LoadCalibrationPoints();
            TrackDeviceReconfiguration();
            // Live temperature and pressure polling, once per second each, runs only when not
            // reviewing loaded data.
            if (_appInfrastructure.AppMode != AppMode.Loaded)
            {
                _updateFirestingStatusTimer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(1000)};
                _updateFirestingStatusTimer.Tick += UpdateOptodeStatus;
                _updateFirestingStatusTimer.Start();
                _updatePressureStatusTimer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(1000)};
                _updatePressureStatusTimer.Tick += UpdatePressureStatus;
                _updatePressureStatusTimer.Start();
            }

            // Resolved once here and reused as the content of _radWindow each time the
            // concentration window opens.
            ConcentrationView =
                DependencyResolver.Instance.Get<ConcentrationView>(_appInfrastructure.AppContext) as
                    ConcentrationView;

            // Light sensors get no imported LastCalibration.
            if (Sensor.Type != Suite.Device.Enums.SensorType.Light)
            {
                SetLastCalibration();
            }

            if (_appInfrastructure.AppMode != AppMode.Loaded)
            {
                IsCalibratingAllowed = true;

                setImportCalibrationButton();
                _timer = new DispatcherTimer();
                _timer.Tick += (a, c) =>
                {
                    base.OnPropertyChanged(() => SensorLastValue);
                };

                _timer.Interval = TimeSpan.FromMilliseconds(500);
                _timer.Start();
            }

            // The exact type is compared, so subclasses of BriteZaMmm do not take this path.
            if (Device.GetType() == typeof(BriteZaMmm))
            {
                // Last used factory/field calibrations will be retrieived from the database,
                // if the device is configured.
                if (_appInfrastructure.AppMode != AppMode.Loaded)
                {
                    // Any exception thrown in this block is caught and ignored; the view still
                    // opens, but the steps after the failing one are skipped.
                    try
                    {
                        // The factory calibration is used only to put its serial number on the
                        // sensor; it is not added to Calibrations.
                        var calData = RetrieveBriteZaCalibration(CalibrationRetrievalType.FactoryCalibration,
                            model.Sensor);
                        string serial = (calData as BriteZaCalibrationDataViewModel)?.SerialNumber;
                        (Sensor as SwBriteZaMmmSensor).SensorSerial = serial;

                        var serialDate = (calData as BriteZaCalibrationDataViewModel)?.Calibration.TimeCreated;

                        var calField = RetrieveBriteZaCalibration(CalibrationRetrievalType.FieldCalibration,
                            model.Sensor);
                        serial = (calField as BriteZaCalibrationDataViewModel)?.SerialNumber;
                        serialDate = (calField as BriteZaCalibrationDataViewModel)?.Calibration.TimeCreated;
                        // The field calibration is listed and saved only if it exists, its serial
                        // is not "0", and its creation year is not 1970. A null date passes the
                        // year test, because null never equals 1970.
                        if ((serialDate?.Year != 1970) && (calField != null) && (serial != "0"))
                        {
                            Calibrations.Add(calField);
                            _model.SaveBriteZaCalibration((calField.Calibration));
                        }

                        if (Sensor.Type != Suite.Device.Enums.SensorType.Light)
                        {
                            GetLastLocalCalibration();
                        }

                        // Picks the newest entry, which may now be the field or local calibration
                        // just added, and applies it.
                        SelectMostRecentCalibration();
                    }
                    catch (Exception)
                    {
                    }
                }

                if (_appInfrastructure.AppMode == AppMode.Loaded)
                {
                    // In data review the experiment is recalculated with the stored calibrations
                    // instead of fetching any from the device.
                    _model.RecalibrateExperiment();
                }

                // Event handlers run in subscription order, so this rebuild from GetCalibations is
                // followed by UpdateCalibrations, which then replaces Calibrations with a new
                // collection.
                _appInfrastructure.CalibrationsHelper.Updated += (s, e) =>
                {
                    Calibrations.Clear();

                    foreach (var item in GetCalibations())
                    {
                        Calibrations.Add(item);
                    }
                };

                _appInfrastructure.CalibrationsHelper.Updated += (s, e) => { UpdateCalibrations(); };

                // The temperature source list includes only calibrated temperature sensors, so a
                // calibration change can add or remove entries.
                _appInfrastructure.Messenger.Register<MsgCalibrationChanged>(this, CalibrationChanged);
            }
        }

        /// <summary>
        /// When 'Model1Curve' changes, update selected curve values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnModel1CurveChanged(object sender, EventArgs e)
        {
            UpdateModel1Curve();
        }

        /// <summary>
        /// Update the values for the current fit curve (CBG)
        /// </summary>
        private void UpdateModel1Curve()
        {
            Model2Curve = _model.Model1Curve;
            OnPropertyChanged("Model2Curve");
            // Raised so bound labels re-read the fit values from the model's fit results for the
            // current calibration type.
            OnPropertyChanged("FittedE0");
            OnPropertyChanged("FittedS");
            OnPropertyChanged(() => DisplayFitLegend);
        }

        /// <summary>
        /// When 'Model2Curve' changes, update selected curve values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnModel2CurveChanged(object sender, EventArgs e)
        {
            UpdateModel2Curve();
        }

        /// <summary>
        /// Update the values for the current fit curve (CBG)
        /// </summary>
        private void UpdateModel2Curve()
        {
            // The Model2Curve setter writes back into the model and raises its own change; the
            // explicit raises then refresh the fit parameters and the legend.
            Model2Curve = _model.Model2Curve;
            OnPropertyChanged("Model2Curve");
            OnPropertyChanged("FittedE0");
            OnPropertyChanged("FittedS");
            OnPropertyChanged("FittedCbg");
            OnPropertyChanged(() => DisplayFitLegend);

            OnPropertyChanged(() => FittedCbg);
            OnPropertyChanged(() => FittedCbgKnown);
        }

        /// <summary>
        /// delete any event handldes registered in the class that are not destoyed with the class.
        /// </summary>
        public void Dispose()
        {
            // Detaches the three curve-change handlers that the constructor attached to the model.
            _model.Model1CurveChanged -= OnModel1CurveChanged;
            _model.Model2CurveChanged -= OnModel2CurveChanged;
            _model.Model3CurveChanged -= OnModel3CurveChanged;
        }

        /// <summary>
        /// When 'Model3Curve' changes, update selected curve values
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnModel3CurveChanged(object sender, EventArgs e)
        {
            UpdateModel3Curve();
        }

        /// <summary>
        /// Update the values for the current fit curve (Cint)
        /// </summary>
        private void UpdateModel3Curve()
        {
            Model2Curve = _model.Model3Curve;
            OnPropertyChanged("Model2Curve");
            OnPropertyChanged("FittedE0");
            OnPropertyChanged("FittedS");
            OnPropertyChanged("FittedCbg");
            OnPropertyChanged(() => DisplayFitLegend);
            OnPropertyChanged(() => FittedCbg);
            OnPropertyChanged(() => FittedCbgKnown);
        }

        private void CalibrationChanged(MsgCalibrationChanged message)
        {
            // Only calibrated temperature sensors are offered as sources, so a calibration change
            // can alter the list.
            UpdateTemperatureModes();
        }

        private void onNitrateCalibrationChanged(MsgChangeNitrateSensorCalibration message)
        {
            // Maps the broadcast type onto the sensor's NitrateCalibrationType.
            // NitrateNewMultiPoint turns interference compensation on, MultiPoint turns it off,
            // and Uinterference leaves the flag as it is. Other types change nothing, but the two
            // notifications still fire.
            if (message._CalibrationType == CalibrationType.NitrateNewMultiPoint)
            {
                UseInterferenceCompensation = true;
                (Sensor as SwBriteZaMmmSensor).NewLogCalibrationType = NitrateCalibrationType.FieldCalibrationWithInterferenceCompensation;
            }
            else if (message._CalibrationType == CalibrationType.MultiPoint)
            {
                UseInterferenceCompensation = false;
                (Sensor as SwBriteZaMmmSensor).NewLogCalibrationType = NitrateCalibrationType.FieldCalibration;
            }
            else if (message._CalibrationType == CalibrationType.Uinterference)
            {
                (Sensor as SwBriteZaMmmSensor).NewLogCalibrationType = NitrateCalibrationType.LabCalibration;
            }

            OnPropertyChanged(() => DisplayFieldInterferenceCalibration);
            OnPropertyChanged(() => UseInterferenceCompensation);
        }

        /// <summary>
        /// Stored on the sensor object rather than in a field here, so it reads whatever the sensor
        /// currently holds.
        /// </summary>
        public bool UseInterferenceCompensation
        {
            get
            {
                return (Sensor as SwBriteZaMmmSensor).UseInterferenceCompensation;
            }
            set
            {
                (Sensor as SwBriteZaMmmSensor).UseInterferenceCompensation = value;
                OnPropertyChanged(() => UseInterferenceCompensation);
            }
        }

        private void onDeviceChanged(MsgDeviceChanged message)
        {
            // The body runs synchronously on the application dispatcher, so the refresh and the
            // property notifications happen on the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // A refresh needs all of these: the device is exactly a BriteZaMmm, the message's
                // serial and channel match this sensor, and the EEPROM event is Connected or
                // Changed. The notifications after the if run for every device message.
                if (Device.GetType() == typeof(BriteZaMmm)
                    && (Device as BriteZaMmm).SerialNumber == message.deviceSerial
                    && Sensor.ChannelNumber == message.channel)
                {
                    if (message.eepromEventBriteZa == Suite.Device.BriteZa.Multimeter.MultimeterDevice.EepromEvent.Connected
                        | message.eepromEventBriteZa ==
                        Suite.Device.BriteZa.Multimeter.MultimeterDevice.EepromEvent.Changed)
                    {
                        RefreshFieldCalibration();
                    }
                }

                base.OnPropertyChanged(() => IsCalibrated);
                setImportCalibrationButton();
            });
        }

        private void setImportCalibrationButton()
        {
            if (_model.Sensor.GetType() == typeof(SwBriteZaMmmSensor))
            {
                // An inactive SwBriteZaMmmSensor disables importing the last calibration; every
                // other sensor type allows it.
                if ((_model.Sensor as SwBriteZaMmmSensor).IsActive)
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
        /// Each of the four interference setters works the same way: it writes to the model, has
        /// the model refresh the Model3 curve, and raises FittedCbgKnown, which is computed from
        /// all four values.
        /// </summary>
        public double InterferenceKij
        {
            get => _model.InterferenceKij;
            set
            {
                _model.InterferenceKij = value;
                base.OnPropertyChanged(() => InterferenceKij);
                _model.RefreshModel3CurveForInterference();
                base.OnPropertyChanged(() => FittedCbgKnown);
            }
        }

        public double InterferenceCx
        {
            get => _model.InterferenceCx;
            set
            {
                _model.InterferenceCx = value;
                base.OnPropertyChanged(() => InterferenceCx);
                _model.RefreshModel3CurveForInterference();
                base.OnPropertyChanged(() => FittedCbgKnown);
            }
        }

        public double InterferenceKij2
        {
            get => _model.InterferenceKij2;
            set
            {
                _model.InterferenceKij2 = value;
                base.OnPropertyChanged(() => InterferenceKij2);
                _model.RefreshModel3CurveForInterference();
                base.OnPropertyChanged(() => FittedCbgKnown);
            }
        }

        public double InterferenceCx2
        {
            get => _model.InterferenceCx2;
            set
            {
                _model.InterferenceCx2 = value;
                base.OnPropertyChanged(() => InterferenceCx2);
                _model.RefreshModel3CurveForInterference();
                base.OnPropertyChanged(() => FittedCbgKnown);
            }
        }

        public double FirestingPressure
        {
            get => _firestingPressure;
            set
            {
                _firestingPressure = value;
                base.OnPropertyChanged(() => FirestingPressure);

                // Only BriteZa sensors of a defined, non-Eh/ORP, non-user-defined type pass the
                // pressure to the facet; for other sensors the value is kept only in this view
                // model.
                if (Device.GetType() == typeof(BriteZaMmm) &&
                    ((Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.EhOrpSensor &&
                     (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.not_present &&
                     (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType !=
                     BriteZaCommonSettingSensorType.CUSTOM))
                {
                    (Sensor as SwBriteZaMmmSensor)._calibrationFacet.ManualPressureValue = _firestingPressure;
                }
            }
        }

        /// <summary>
        /// Runs each second. For a sensor-backed source it reads the source's last value through
        /// the calibrations helper, writes it to the facet, and mirrors it into Temperature, which
        /// also updates the model. For the manual source it pushes the user's Temperature to the
        /// facet, but only for sensors of a defined, non-Eh/ORP, non-custom type.
        /// </summary>
        private void UpdateOptodeStatus(object sender, EventArgs e)
        {
            if (OptodeSelectedTemperatureMode == null) return;


            if (OptodeSelectedTemperatureMode.CalibrationType != OptodeTemperatureViewModel.CalibrationTypes.Manual)
            {
                _facet.Temperature =
                    _appInfrastructure.CalibrationsHelper.GetCalibratedValue(
                        OptodeSelectedTemperatureMode.Sensor,
                        OptodeSelectedTemperatureMode.Sensor.GetLastValue());
                Temperature = _facet.Temperature;
            }
            else
            {
                if ((Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType !=
                    BriteZaCommonSettingSensorType.EhOrpSensor &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.not_present &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType !=
                    BriteZaCommonSettingSensorType.CUSTOM)
                {
                    _facet.Temperature = Temperature;
                }
            }
        }

        private void UpdatePressureStatus(object sender, EventArgs e)
        {
            if (OptodeSelectedPressureMode == null) return;


            // Sensor-backed pressure is used only for non-Eh/ORP sensors.
            if ((OptodeSelectedPressureMode.CalibrationType != OptodePressureViewModel.CalibrationTypes.Manual) &&
                ((Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.EhOrpSensor))
            {
                ISensor optodeSensor = null;
                // Once Any finds a pressure sensor, Single requires the source device to have
                // exactly one of them.
                if (OptodeSelectedPressureMode.Device.Sensors.Any(s => s.Type == Suite.Device.Enums.SensorType.Pressure))
                {
                    optodeSensor =
                        OptodeSelectedPressureMode.Device.Sensors.Single(s => s.Type == Suite.Device.Enums.SensorType.Pressure);
                }

                // Check choice
                if (_facet != null && optodeSensor != null)
                {
                    // The calibrated reading is cast to int, which truncates: 1013.8 becomes 1013.
                    // FirestingPressure then takes the facet's value, and its setter may copy it
                    // into ManualPressureValue.
                    _facet.Pressure =
                        (int) _appInfrastructure.CalibrationsHelper.GetCalibratedValue(
                            optodeSensor,
                            optodeSensor.GetLastValue());
                    FirestingPressure = _facet.Pressure;
                }
            }
        }

        public double Salinity
        {
            get
            {
                return _salinity;
            }
            set
            {
                // The cast truncates toward zero, so 35.9 is stored and read back as 35.
                _salinity = (int) value;
                OnPropertyChanged(() => Salinity);

                // Pushed to the sensor only for BriteZaMmm devices whose sensor is not Eh/ORP;
                // otherwise the value stays in this view model.
                if (Device.GetType() == typeof(BriteZaMmm) &&
                    (Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.EhOrpSensor)
                {
                    (Sensor as SwBriteZaMmmSensor).Salinity = _salinity;
                }
            }
        }

        /// <summary>
        /// Only for BriteZa multimeter devices. It wraps every model calibration, numbered from 1
        /// in list order, and replaces the Calibrations collection with the new one. Unlike
        /// GetCalibations it does not filter by exact type.
        /// </summary>
        private void UpdateCalibrations()
        {
            if ((_model.Device != null) && (_model.Device.DeviceType == DeviceType.BriteZaMultimeter))
            {
                var items = new ObservableCollection<ICalibrationDataViewModel>();
                int number = 1;
                if ((_model.Calibrations != null))
                {
                    foreach (ICalibration cal in _model.Calibrations)
                    {
                        var calViewModel =
                            new BriteZaCalibrationDataViewModel(cal as BriteZaCalibration, number);
                        calViewModel.RequestSelectionOfThisCalibration +=
                            OnRequestSelectionOfThisCalibration;
                        items.Add(calViewModel);
                        number += 1;
                    }
                }

                Calibrations = items;
                OnPropertyChanged("Calibrations");
            }
        }

        /// <summary>
        /// The handler is attached only to sensors present when this runs; each one reconfigured
        /// rebuilds both source lists.
        /// </summary>
        private void TrackDeviceReconfiguration()
        {
            foreach (var s in _appInfrastructure.DeviceManager.ExperimentSensors)
            {
                s.Reconfigured += (sender, e) =>
                {
                    UpdateTemperatureModes();
                    UpdatePressureModes();
                };
            }
        }

        /// <summary>
        /// For the experiment device with this device's id, and only for the MultiPoint,
        /// NitrateNewMultiPoint, Gain or Uinterference types, it fetches the last stored
        /// calibration by serial. It rebuilds that calibration as a new BriteZaCalibration, tags
        /// its comment " (local)", saves it through the model, and appends it to Calibrations.
        /// </summary>
        private void GetLastLocalCalibration()
        {
            foreach (var item in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (item.Device.Id == this.Device.Id)
                {
                    if (Sensor.CalibrationType == CalibrationType.MultiPoint
                        || Sensor.CalibrationType == CalibrationType.NitrateNewMultiPoint
                        || Sensor.CalibrationType == CalibrationType.Gain
                        || Sensor.CalibrationType == CalibrationType.Uinterference
                    )
                    {
                        BriteZaCalibration tmpLastCal = _appInfrastructure.CalibrationsHelper
                            .GetLastBriteZaCalibration(((item.Device as BriteZaMmm).SerialNumber), Sensor);
                        // This return leaves the whole method, not just the current device, when
                        // nothing is stored.
                        if (tmpLastCal == null) return;
                        // reset unsaved SerialNumber cal value to 0
                        string tmpDevSerialNumber = (item.Device as BriteZaMmm).SerialNumber;
                        // A serial of "0" or "" marks a device whose serial was never saved, so
                        // its stored calibration is dropped.
                        if (tmpDevSerialNumber == "0" || tmpDevSerialNumber == "")
                        {
                            tmpLastCal = null;
                        }

                        if (tmpLastCal != null)
                        {
                            var LastCal = new BriteZaCalibration
                            {
                                TimeCreated = tmpLastCal.TimeCreated,
                                ExperimentId = tmpLastCal.ExperimentId,
                                Slope = tmpLastCal.Slope,
                                R2 = tmpLastCal.R2,
                                Intercept = tmpLastCal.Intercept,
                                Unit = tmpLastCal.Unit,

                                Polarisation = tmpLastCal.Polarisation,
                                Gain = tmpLastCal.Gain,
                                temp_comp_aNumber1 = tmpLastCal.temp_comp_aNumber1,
                                ANumber = tmpLastCal.ANumber,
                                temp_comp_as = tmpLastCal.temp_comp_as,
                                temp_comp_bs = tmpLastCal.temp_comp_bs,
                                calibration_Temp = tmpLastCal.calibration_Temp,
                                calibration_pressure = tmpLastCal.calibration_pressure,
                                calibration_relative_humidity = tmpLastCal.calibration_relative_humidity,
                                SerialNumber = tmpLastCal.SerialNumber,
                                Calibration_type = tmpLastCal.Calibration_type,
                                Interference_Cj = tmpLastCal.Interference_Cj,
                                Interference_Kij = tmpLastCal.Interference_Kij,
                                Interference_Cj2 = tmpLastCal.Interference_Cj2,
                                Interference_Kij2 = tmpLastCal.Interference_Kij2,
                            };
                            // Copy points
                            LastCal.Points = tmpLastCal.Points;
                            // Set sensor id
                            LastCal.SensorId = (item.Device as BriteZaMmm).Sensors.ElementAt(0).Id;
                            LastCal.SetInterference3();

                            // Numbered after the existing entries: with two listed, this one
                            // becomes number 3.
                            LastCalibration =
                                new BriteZaCalibrationDataViewModel(LastCal, Calibrations.Count + 1);
                            LastCalibration.RequestSelectionOfThisCalibration +=
                                OnRequestSelectionOfThisCalibration;
                            LastCalibration.Comment = LastCalibration.Comment + " (local)";
                            LastCalibration.Calibration = LastCal;

                            _model.SaveCalibration(LastCalibration.Calibration);
                            Calibrations.Add(LastCalibration);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sorts by Time parsed with the exact pattern "dd-MM-yyyy HH:mm:ss". If any entry does not
        /// match, ParseExact throws, the catch returns, and nothing is selected or applied.
        /// </summary>
        private void SelectMostRecentCalibration()
        {
            if (Calibrations == null) return;

            try
            {
                var MostRecentCal = Calibrations
                    .OrderByDescending(a => DateTime.ParseExact(a.Time, "dd-MM-yyyy HH:mm:ss",
                        System.Globalization.CultureInfo.InvariantCulture)).FirstOrDefault();
                if (MostRecentCal != null)
                {
                    // WarnAboutSelection is switched off only for the IsSelected assignment and
                    // switched back on afterwards; SelectCalibration and ApplyNewCalibration use
                    // the same pattern.
                    MostRecentCal.WarnAboutSelection = false;
                    MostRecentCal.IsSelected = true;
                    MostRecentCal.WarnAboutSelection = true;
                    SelectedCalibration = MostRecentCal;


                    // ApplyOldCalibration reads SelectedCalibration, so it must be set first; the
                    // experiment is then recalculated with the applied calibration.
                    ApplyOldCalibration();
                    _model.RecalibrateExperiment();
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Wraps the last stored calibration of the matching device as LastCalibration, numbered 0
        /// and with " - Imported" added to its comment. It is not added to Calibrations, and
        /// GetLastLocalCalibration may later replace LastCalibration.
        /// </summary>
        private void SetLastCalibration()
        {
            foreach (var item in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (item.Device.Id == this.Device.Id)
                {
                    var cal = _appInfrastructure.CalibrationsHelper
                        .GetLastBriteZaCalibration(item.Device.SerialNumber, Sensor);
                    if (cal != null)
                    {
                        var calVM = new BriteZaCalibrationDataViewModel(cal, 0);
                        calVM.RequestSelectionOfThisCalibration +=
                            OnRequestSelectionOfThisCalibration;
                        LastCalibration = calVM;
                        LastCalibration.Comment = LastCalibration.Comment + " - Imported";
                        LastCalibration.Calibration = cal;
                    }
                }
            }
        }

        /// <summary>
        /// Puts the unit's enum description in parentheses: a description X gives "(X)".
        /// </summary>
        public string KnownUnitTitle
        {
            get
            {
                var tmpDesc = EnumHelper<SensorUnit>
                    .GetEnumDescription(Sensor.Unit.ToString());

                return $"({tmpDesc})";
            }
        }

        /// <summary>
        /// The fit is chosen by the sensor's NewLogCalibrationType: lab reads the lab fit's
        /// Intercept, field reads FitResult.E0, and any other type reads FitResultModel3.E0. A
        /// missing fit gives 0, and the result is rounded to 2 places, so 123.456 shows as 123.46.
        /// The setter ignores its value and only raises a change.
        /// </summary>
        public double FittedE0
        {
            get
            {
                if ((_model.Sensor as SwBriteZaMmmSensor).NewLogCalibrationType == NitrateCalibrationType.LabCalibration)
                {
                    return Math.Round(_model.FitResultLab?.Intercept ?? 0, 2);
                }

                if ((_model.Sensor as SwBriteZaMmmSensor).NewLogCalibrationType == NitrateCalibrationType.FieldCalibration)
                {
                    return Math.Round(_model.FitResult?.E0 ?? 0, 2);
                }

                return Math.Round(_model.FitResultModel3?.E0 ?? 0, 2);
            }
            set { OnPropertyChanged(() => FittedE0); }
        }

        /// <summary>
        /// The legend shows only when the curve that belongs to the current NewLogCalibrationType
        /// has at least one point.
        /// </summary>
        public bool DisplayFitLegend
        {
            get
            {
                if ((_model.Sensor as SwBriteZaMmmSensor).NewLogCalibrationType == NitrateCalibrationType.LabCalibration)
                {
                    // currently used by 'model 1' (Uinterference)
                    if (Model1Curve != null && Model1Curve.Any())
                    {
                        return true;
                    }
                }
                else if ((_model.Sensor as SwBriteZaMmmSensor).NewLogCalibrationType ==
                         NitrateCalibrationType.FieldCalibration)
                {
                    // currently used by 'model 2' (MultiPoint)
                    if (Model2Curve != null && Model2Curve.Any())
                    {
                        return true;
                    }
                }
                else
                {
                    // currently used by 'model 3' (NitrateNewMultiPoint)
                    if (Model3Curve != null && Model3Curve.Any())
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Clear the calibration graph and points on the graph 
        /// </summary>
        private void ClearFits()
        {
            // Empties the model's points, both view lists and all three curves; the caller is the
            // Clear branch of the mode-switch dialog.
            _model.CalibrationPoints?.Clear();
            CalibrationPoints?.Clear();
            CalibrationLinePoints?.Clear();

            Model1Curve?.Clear();
            Model2Curve?.Clear();
            Model3Curve?.Clear();

            // Show no legend becuase no points
            OnPropertyChanged(() => DisplayFitLegend);
        }

        /// <summary>
        /// Uses the same three-way choice as FittedE0, with the lab fit's Slope in place of the
        /// intercept.
        /// </summary>
        public double FittedS
        {
            get
            {
                if ((_model.Sensor as SwBriteZaMmmSensor).NewLogCalibrationType == NitrateCalibrationType.LabCalibration)
                {
                    return Math.Round(_model.FitResultLab?.Slope ?? 0, 2);
                }

                if ((_model.Sensor as SwBriteZaMmmSensor).NewLogCalibrationType == NitrateCalibrationType.FieldCalibration)
                {
                    return Math.Round(_model.FitResult?.S ?? 0, 2);
                }

                return Math.Round(_model.FitResultModel3?.S ?? 0, 2);
            }
            set { OnPropertyChanged(() => FittedS); }
        }

        /// <summary>
        /// 'C out' unit (eg. mg N/L)
        /// </summary>
        public string CbgUnit
        {
            // Reads the DescriptionAttribute of the enum field by reflection. It falls back to the
            // enum's name when the field has no attribute, or when ToString does not name a
            // defined field, as with an undefined numeric value.
            get
            {
                var unit = Sensor.Unit;
                return unit.GetType().GetField(unit.ToString())?.GetCustomAttribute<DescriptionAttribute>()
                           ?.Description ?? unit.ToString();
            }
        }

        /// <summary>
        /// Keyed on the model's SelectedNitrateCalibrationModel rather than the sensor's type.
        /// Field reads FitResult.Cbg, any other value reads FitResultModel3.Cbg, and the result is
        /// rounded to 3 places.
        /// </summary>
        public double FittedCbg
        {
            get
            {
                if (_model.SelectedNitrateCalibrationModel == NitrateCalibrationType.FieldCalibration)
                {
                    return Math.Round(_model.FitResult?.Cbg ?? 0, 3);
                }

                return Math.Round(_model.FitResultModel3?.Cbg ?? 0, 3);
            }
            set { OnPropertyChanged(() => FittedCbg); }
        }

        /// <summary>
        /// Not stored; it is recomputed from the four interference inputs on every read, which is
        /// why each interference setter raises it.
        /// </summary>
        public double FittedCbgKnown
        {
            get
            {
                return Math.Round(
                    NitrateCalibrationHelper.ComputeCintMgN(
                        InterferenceKij, InterferenceCx, InterferenceKij2, InterferenceCx2), 3);
            }
        }

        #region Concentration

        /// <summary>
        /// Held on the model; AddPoint validates it and the concentration window can fill it.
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
        /// Labels the calculator button per gas, and gives an empty string for any other sensor
        /// type, nitrate included.
        /// </summary>
        public string ConcentrationTableButtonText
        {
            get
            {
                switch (Sensor.Type)
                {
                    case Suite.Device.Enums.SensorType.N2O:
                        return "N₂O table";

                    case Suite.Device.Enums.SensorType.Sulf: // Fallthrough
                    case Suite.Device.Enums.SensorType.H2S:
                        return "H₂S table";

                    case Suite.Device.Enums.SensorType.H2:
                        return "H₂ table";

                    case Suite.Device.Enums.SensorType.O2:
                        return "O₂ table";

                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// Uses Hidden rather than Collapsed, so the button keeps its layout space when not shown.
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
                    case Suite.Device.Enums.SensorType.Sulf: // Fallthrough
                    case Suite.Device.Enums.SensorType.H2S:
                        return Visibility.Visible;
                    case Suite.Device.Enums.SensorType.O2:
                        return Visibility.Visible;
                    default:
                        return Visibility.Hidden;
                }
            }
        }

        #endregion

        public Visibility DisplayTemperatureEntry
        {
            get { return Visibility.Collapsed; }
        }

        /// <summary>
        /// The three curve properties pass straight through to the model's collections; a setter
        /// replaces the model's collection itself.
        /// </summary>
        public ObservableCollection<CalibrationPoint> Model1Curve
        {
            get { return _model.Model1Curve; }
            set
            {
                _model.Model1Curve = value;
                OnPropertyChanged(() => Model1Curve);
            }
        }

        public ObservableCollection<CalibrationPoint> Model2Curve
        {
            get { return _model.Model2Curve; }
            set
            {
                _model.Model2Curve = value;
                OnPropertyChanged(() => Model2Curve);
            }
        }

        public ObservableCollection<CalibrationPoint> Model3Curve
        {
            get { return _model.Model3Curve; }
            set
            {
                _model.Model3Curve = value;
                OnPropertyChanged(() => Model3Curve);
            }
        }

        public ObservableCollection<NitrateCalibrationPoint> CalibrationPoints
        {
            get { return _calibrationPoints; }

            set
            {
                _calibrationPoints = value;
                OnPropertyChanged(() => CalibrationPoints);
            }
        }

        public ObservableCollection<NitrateCalibrationPoint> CalibrationLinePoints
        {
            get { return _calibrationLinePoints; }
            set
            {
                _calibrationLinePoints = value;
                OnPropertyChanged(() => CalibrationLinePoints);
            }
        }

        /// <summary>
        /// Formatted anew on each read; the 500 ms timer raises its change so the screen keeps
        /// polling it.
        /// </summary>
        public string SensorLastValue
        {
            get { return ValueConverter.SignalVisualValue(_model.Sensor.GetLastValue()); }
        }

        /// <summary>
        /// Light sensors are calibrated against off and on states, shown as -1 and 1 on the x axis.
        /// </summary>
        public string ChartXTitle
        {
            get
            {
                if (Sensor.Type == Suite.Device.Enums.SensorType.Light)
                {
                    return "Light Off (-1), Light On (1)";
                }
                else
                {
                    string unitDesc = EnumHelper<SensorUnit>.GetEnumDescription(Sensor.Unit.ToString());
                    return "Known Value (" + unitDesc + ")";
                }
            }
        }

        public double MinimumY
        {
            get { return _minimumY; }
            set
            {
                _minimumY = value;
                OnPropertyChanged(() => MinimumY);
            }
        }

        public double MaximumY
        {
            get { return _maximumY; }
            set
            {
                _maximumY = value;
                OnPropertyChanged(() => MaximumY);
            }
        }

        public double MinimumX
        {
            get { return _minimumX; }
            set
            {
                _minimumX = value;
                OnPropertyChanged(() => MinimumX);
            }
        }

        public double MaximumX
        {
            get { return _maximumX; }
            set
            {
                _maximumX = value;
                OnPropertyChanged(() => MaximumX);
            }
        }

        /// <summary>
        /// Passes a new list holding the current points, so later changes to CalibrationPoints do
        /// not alter the list the model received.
        /// </summary>
        public void UpdateCalibrationData(ICalibration calibration)
        {
            _model.UpdateCalibrationComment(calibration, new List<CalibrationPoint>(CalibrationPoints));
        }

        /// <summary>
        /// The view sets this before calling DeletePoint; its getter is private.
        /// </summary>
        public CalibrationPoint PointToDelete { private get; set; }

        public ICommand OpenSettingsCommand { get; private set; }
        public ICommand OpenConcentrationWindowCommand { get; private set; }
        public ICommand AddPointCommand { get; private set; }
        public ICommand ClearAllPointsCommand { get; private set; }
        public ICommand ApplyCalibrationCommand { get; private set; }
        public ICommand CloseCalibrationViewCommand { get; private set; }

        /// <summary>
        /// The model's PointAdded event is the only path by which a new point reaches the view
        /// list.
        /// </summary>
        private void ModelOnPointAdded(object sender, NitratePointEventArgs eventArgs)
        {
            CalibrationPoints.Add(eventArgs.Point);
            UpdateCalibrationLinePoints();
        }

        /// <summary>
        /// The line is drawn only with at least two points and a selected calibration. It runs from
        /// the lowest to the highest concentration, with y equal to Intercept plus Slope times x.
        /// With points at 1 and 10, intercept 200 and slope -50, the ends are (1, 150) and (10,
        /// -300). The axis range is recomputed even when the line stays empty.
        /// </summary>
        private async void UpdateCalibrationLinePoints()
        {
            CalibrationLinePoints.Clear();

            if (CalibrationPoints.Count >= 2 && _model.SelectedBriteZaCalibration != null)
            {
                double startX = CalibrationPoints[0].Concentration;
                double endX = CalibrationPoints[0].Concentration;

                foreach (var point in CalibrationPoints)
                {
                    if (point.Concentration > endX)
                    {
                        endX = point.Concentration;
                    }

                    if (point.Concentration < startX)
                    {
                        startX = point.Concentration;
                    }
                }

                if (_model.SelectedBriteZaCalibration != null)
                {
                    var mod = _model.SelectedBriteZaCalibration;
                    double startY = mod.Intercept + (mod.Slope * startX);
                    double endY = mod.Intercept + (mod.Slope * endX);

                    CalibrationLinePoints.Add(new NitrateCalibrationPoint
                    {
                        Concentration = startX,
                        Signal = startY
                    });
                    CalibrationLinePoints.Add(new NitrateCalibrationPoint
                    {
                        Concentration = endX,
                        Signal = endY
                    });
                }
            }

            RecalculateMinMax();
        }

        /// <summary>
        /// Finds the signal and concentration ranges, using the first point as the seed.
        /// </summary>
        private void RecalculateMinMax()
        {
            double maxVal = 0;
            double minVal = 0;
            double maxConc = 0;
            double minConc = 0;
            int i = 0;

            foreach (var point in CalibrationPoints)
            {
                if (i == 0)
                {
                    minVal = maxVal = point.Signal;
                    minConc = maxConc = point.Concentration;
                    i++;
                }

                double val = point.Signal;
                double conc = point.Concentration;

                if (val < minVal)
                {
                    minVal = val;
                }

                if (val > maxVal)
                {
                    maxVal = val;
                }

                if (conc < minConc)
                {
                    minConc = conc;
                }

                if (conc > maxConc)
                {
                    maxConc = conc;
                }
            }

            // Pads the signal range by 10% on each side, then floors and ceils. Signals from 100
            // to 200 give an offset of 10 and a range of 90 to 210.
            var offsetVal = Math.Abs(maxVal - minVal) * 0.1;
            minVal = Math.Floor(minVal - offsetVal);
            maxVal = Math.Ceiling(maxVal + offsetVal);

            // Pads the concentration range by 5% on each side and rounds to 4 places.
            // Concentrations from 0.5 to 10 give an offset of 0.475 and a range of 0.025 to
            // 10.475.
            var offsetConc = Math.Abs(maxConc - minConc) * 0.05;
            minConc = Math.Round(minConc - offsetConc, 4);
            maxConc = Math.Round(maxConc + offsetConc, 4);

            // With no points, every value stays 0 and both ranges widen to -1 to 1, so the axes
            // still have a span.
            if (minVal.Equals(maxVal))
            {
                // we end up here if we have single valued calibration points
                // so we handle it such that the calibration point is in the
                // center of the visible region
                minVal--;
                maxVal++;
            }

            if (minConc.Equals(maxConc))
            {
                minConc--;
                maxConc++;
            }

            MinimumY = minVal;
            MaximumY = maxVal;
            // The int casts truncate toward zero. Adding 1 before truncating keeps a padded
            // positive maximum on the axis: 10.475 becomes 11, and the empty case gives an x axis
            // from -1 to 2.
            MinimumX = (int) minConc;
            MaximumX = (int) (maxConc + 1);
        }

        /// <summary>
        /// LoadCalibrationPoints appends the model's points to CalibrationPoints as they are; it
        /// does not clear the list first.
        /// </summary>
        private void ModelOnCalibrationRetrieved(object sender, EventArgs eventArgs)
        {
            LoadCalibrationPoints();
        }

        /// <summary>
        /// Empties only the view's point list; the line points and the curves stay.
        /// </summary>
        private void ModelOnClearAllCalibrationPoints(object sender, EventArgs eventArgs)
        {
            CalibrationPoints.Clear();
        }

        /// <summary>
        /// Copies the model's points into the view list. For light sensors the line shares the same
        /// collection instance as the points. For other sensors the line update is deferred with
        /// BeginInvoke, so RecalculateMinMax runs now and again once the deferred update runs.
        /// </summary>
        private void LoadCalibrationPoints()
        {
            if (_model.CalibrationPoints != null)
            {
                foreach (var point in _model.CalibrationPoints)
                {
                    CalibrationPoints.Add(point);
                }

                if (_model.Sensor.Type == Suite.Device.Enums.SensorType.Light)
                {
                    CalibrationLinePoints = CalibrationPoints;
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                    {
                        UpdateCalibrationLinePoints();
                    }));
                }

                RecalculateMinMax();
            }
        }

        /// <summary>
        /// In data review mode the calibration stored as selected for this experiment and sensor is
        /// marked in the list.
        /// </summary>
        private void LoadCalibrationData()
        {
            UpdateTemperatureModes();
            UpdatePressureModes();
            Calibrations = new ObservableCollection<ICalibrationDataViewModel>(GetCalibations());

            // If in DataReview Mode
            if (_appInfrastructure.AppMode == AppMode.Loaded)
            {
                SelectCalibration();
            }
        }

        /// <summary>
        /// Looks up the selected calibration id for this experiment and sensor and marks every list
        /// entry with that id.
        /// </summary>
        private void SelectCalibration()
        {
            var experimentId = _appInfrastructure.ExperimentSettings.ExperimentId;
            var sensor = Sensor;
            var calibartionId = _appInfrastructure.CalibrationsHelper.GetSelectedCalibrationId(experimentId, sensor);

            foreach (var item in Calibrations)
            {
                if (item.Calibration.Id == calibartionId)
                {
                    item.WarnAboutSelection = false;
                    item.IsSelected = true;
                    item.WarnAboutSelection = true;
                }
            }
        }

        /// <summary>
        /// Lists only instances whose type is exactly BriteZaCalibration, numbered from 1 counting
        /// only the entries included.
        /// </summary>
        private IEnumerable<ICalibrationDataViewModel> GetCalibations()
        {
            IList<ICalibrationDataViewModel> items = new List<ICalibrationDataViewModel>();
            int number = 1;
            if ((_model.Calibrations != null))
            {
                foreach (ICalibration cal in _model.Calibrations)
                {
                    // Only exact BriteZaCalibration instances are listed, so subclasses such as
                    // NitrateCalibration are left out, unlike UpdateCalibrations.
                    if (cal.GetType() == typeof(BriteZaCalibration))
                    {
                        var calViewModel =
                            new BriteZaCalibrationDataViewModel(cal as BriteZaCalibration, number);
                        calViewModel.RequestSelectionOfThisCalibration +=
                            OnRequestSelectionOfThisCalibration;
                        items.Add(calViewModel);
                        number += 1;
                    }
                }
            }

            return items;
        }

        /// <summary>
        /// A fixed input range of 0 to 10000; DisplayLabCalibration still raises both bounds so
        /// bound inputs re-read them.
        /// </summary>
        public double MinimumInput
        {
            get { return 0.0; }
        }

        public double MaximumInput
        {
            get { return 10000.0; }
        }

        /// <summary>
        /// Nitrate Log/Lab Button
        /// </summary>
        public bool DisplayLabCalibration
        {
            get { return displayLabCalibration; }

            set
            {
                // Setting the current value does nothing: no dialog, no message, no notifications.
                if (value == displayLabCalibration)
                {
                    return;
                }

                // ask for confirmation when clearing points
                if ((CalibrationPoints.Any()) && (DisplayPointsCaution == true))
                {
                    // warning is already displayed on the UI so we just display the check box here.
                    // Display PoPup calibration window
                    var dialog = new DataPointsDialog {Owner = (Window) Application.Current.MainWindow};
                    // Opens a modal dialog. Keep carries on with the points kept, Clear wipes
                    // points and curves before switching, and Cancel or any other result leaves
                    // the mode unchanged.
                    dialog.ShowDialog();

                    switch (dialog.Result)
                    {
                        case DataPointsDialog.DialogResult.Keep:
                            // Need to keep on UI same as behind scene
                            break;
                        case DataPointsDialog.DialogResult.Clear:
                            // clear values no points
                            ClearFits();
                            break;
                        case DataPointsDialog.DialogResult.Cancel:
                            // cancel - do nothing
                            return;
                        default:
                            return;
                    }
                }


                // Not a repeating call from the intialise or dialog box
                DisplayPointsCaution = true;

                displayLabCalibration = value;

                MsgChangeNitrateSensorCalibration msg;

                // Lab maps to LabCalibration and Uinterference. Otherwise the current
                // UseInterferenceCompensation decides: true gives
                // FieldCalibrationWithInterferenceCompensation and NitrateNewMultiPoint, false
                // gives FieldCalibration and MultiPoint.
                if (displayLabCalibration)
                {
                    (Sensor as SwBriteZaMmmSensor).NewLogCalibrationType = NitrateCalibrationType.LabCalibration;
                    msg = new MsgChangeNitrateSensorCalibration(CalibrationType.Uinterference);
                }
                else if (UseInterferenceCompensation)
                {
                    (Sensor as SwBriteZaMmmSensor).NewLogCalibrationType = NitrateCalibrationType.FieldCalibrationWithInterferenceCompensation;
                    msg = new MsgChangeNitrateSensorCalibration(CalibrationType.NitrateNewMultiPoint);
                }
                else
                {
                    (Sensor as SwBriteZaMmmSensor).NewLogCalibrationType = NitrateCalibrationType.FieldCalibration;
                    msg = new MsgChangeNitrateSensorCalibration(CalibrationType.MultiPoint);
                }

                // This view model is registered for this message too, so
                // onNitrateCalibrationChanged runs for it and sets NewLogCalibrationType and the
                // interference flag from the same type.
                _appInfrastructure.Messenger.Send<MsgChangeNitrateSensorCalibration>(msg);

                OnPropertyChanged(() => DisplayLabCalibration);
                OnPropertyChanged(() => MinimumInput);
                OnPropertyChanged(() => MaximumInput);
                OnPropertyChanged(() => DisplayFieldInterferenceCalibration);
                OnPropertyChanged(() => UseInterferenceCompensation);
            }
        }

        /// <summary>
        /// Simply the inverse of DisplayLabCalibration; the lab toggle raises it.
        /// </summary>
        public bool DisplayFieldInterferenceCalibration
        {
            get
            {
                if (DisplayLabCalibration)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Keeps one manual entry plus one entry per experiment device that is a BriteZaMmm with
        /// this model device's serial. Entries for devices no longer found are removed. If nothing
        /// is selected yet, the last list entry is chosen: the last device entry when there is one,
        /// otherwise the manual entry.
        /// </summary>
        private void UpdatePressureModes()
        {
            if (_model.Device == null) return;

            if (Device.GetType() != typeof(BriteZaMmm)) return;

            {
                if (!PressureSensors.Any(x => x.Name == "Constant-user defined"))
                {
                    var mode = new OptodePressureViewModel
                    {
                        Name = "Constant-user defined",
                        CalibrationType = OptodePressureViewModel.CalibrationTypes.Manual
                    };
                    PressureSensors.Add(mode);
                }

                // The query is deferred, so each Any and foreach below enumerates the device list
                // again.
                var compatibleOptodes =
                    _appInfrastructure.DeviceManager.ExperimentDaqDevices.Where(s => s.Device is BriteZaMmm
                        && (_model.Device as BriteZaMmm).SerialNumber == (s.Device as BriteZaMmm).SerialNumber);
                // Remove modes for optodes that were removed
                for (int i = PressureSensors.Count - 1; i >= 0; i--)
                {
                    var optodeMode = PressureSensors[i];
                    // The manual entry has no Device, so the removal loop never takes it out.
                    if ((optodeMode.Device != null) && (!compatibleOptodes.Any(d => d.Device == optodeMode.Device)))
                    {
                        PressureSensors.Remove(optodeMode);
                    }
                }

                // Create new modes for new optodes
                foreach (var optodeItem in compatibleOptodes)
                {
                    if (!PressureSensors.Any(x => x.Device == optodeItem.Device))
                    {
                        var mode = new OptodePressureViewModel
                        {
                            Name = $"{optodeItem.Device.Name}",
                            Device = optodeItem.Device,
                            CalibrationType = OptodePressureViewModel.CalibrationTypes.Sensor
                        };
                        PressureSensors.Add(mode);
                    }
                }

                if (OptodeSelectedPressureMode == null)
                {
                    OptodeSelectedPressureMode = PressureSensors[PressureSensors.Count - 1];
                }
            }
        }

        /// <summary>
        /// Offers a manual entry plus every experiment temperature sensor that the calibrations
        /// helper reports as calibrated, and removes entries whose sensor has dropped out. If
        /// nothing is selected, the first entry is chosen, which is the manual one when this method
        /// built the list from empty.
        /// </summary>
        private void UpdateTemperatureModes()
        {
            if (_model.Device == null) return;

            if (Device.GetType() != typeof(BriteZaMmm)) return;

            {
                if (!TemperatureSensors.Any(x => x.Name == "Constant-user defined"))
                {
                    var mode = new OptodeTemperatureViewModel
                    {
                        Name = "Constant-user defined",
                        CalibrationType = OptodeTemperatureViewModel.CalibrationTypes.Manual
                    };
                    TemperatureSensors.Add(mode);
                }

                var temperatureSensors = _appInfrastructure.DeviceManager.ExperimentSensors
                    .Where(s => s.Type == Suite.Device.Enums.SensorType.Temperature
                                && _appInfrastructure.CalibrationsHelper.IsCalibrated(s));

                // Remove temperature modes for temperature sensors that don't exist any more
                for (int i = TemperatureSensors.Count - 1; i >= 0; i--)
                {
                    var tempMode = TemperatureSensors[i];
                    if ((tempMode.Sensor != null) && (!temperatureSensors.Contains(tempMode.Sensor)))
                    {
                        TemperatureSensors.Remove(tempMode);
                    }
                }

                // Create new modes for new temperature sensors
                foreach (var sensor in temperatureSensors)
                {
                    if (!TemperatureSensors.Any(x => x.Sensor == sensor))
                    {
                        // The manual-or-sensor choice tests this view model's own
                        // Sensor.CalibrationType, not the temperature sensor in the loop.
                        var mode = new OptodeTemperatureViewModel
                        {
                            Name = sensor.Name,
                            Sensor = sensor,
                            CalibrationType =
                                Sensor.CalibrationType == CalibrationType.Manual
                                    ? OptodeTemperatureViewModel.CalibrationTypes.Manual
                                    : OptodeTemperatureViewModel.CalibrationTypes.Sensor
                        };
                        TemperatureSensors.Add(mode);
                    }
                }

                // Selecting goes through the property setter, which also sends a comment message
                // and updates the model.
                if (OptodeSelectedTemperatureMode == null)
                {
                    OptodeSelectedTemperatureMode = TemperatureSensors[0];
                }
            }
        }

        /// <summary>
        /// Toggles the settings panel's visibility flag and raises the change by hand, since the
        /// auto-property does not.
        /// </summary>
        private void OpenBriteZaSettings()
        {
            DisplayBriteZaSettings = !DisplayBriteZaSettings;
            base.OnPropertyChanged(() => DisplayBriteZaSettings);
        }

        private void CloseCalibrationView()
        {
        }

        public bool DisplayBriteZaSettings { get; set; }

        private readonly ConcentrationView ConcentrationView;

        /// <summary>
        /// Sets the header by gas, shows the shared ConcentrationView in the reused window, and
        /// hands it the sensor's units and calculator type. When the calculator reports a value, it
        /// is copied into Concentration and the window closes.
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

            _radWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            _radWindow.ResizeMode = ResizeMode.NoResize;
            _radWindow.Content = ConcentrationView;
            // Owned by the first active window, or by none if no window is active.
            _radWindow.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive);
            _radWindow.IsTopmost = true;
            _radWindow.BorderThickness = new Thickness(2);
            _radWindow.BorderBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            // The view's DataContext must be a ConcentrationViewModel; the direct cast throws
            // otherwise.
            var concentrationViewModel = (ConcentrationViewModel) ConcentrationView.DataContext;
            concentrationViewModel.SetUnits(_model.Sensor.Unit);
            concentrationViewModel.SetCalculatorType(_model.Sensor.Type.ToCalculatorType());
            concentrationViewModel.UpdateConcentration();
            concentrationViewModel.CloseWindow += (a, c) => _radWindow.Close();
            concentrationViewModel.SetConcentration +=
                (a, c) =>
                {
                    Concentration = concentrationViewModel.Concentration;
                    _radWindow.Close();
                };
            _radWindow.ShowDialog();
        }

        private void AddPoint()
        {
            // NaN and non-positive values are rejected with an alert because concentrations are
            // used on a log scale; 0.001 is the low value the message suggests instead.
            if (Double.IsNaN(Concentration) || Concentration <= 0)
            {
                // Nitrate Log dodgy
                RadWindow.Alert(new DialogParameters
                {
                    Header = "Invalid concentration",
                    Content = new TextBlock
                    {
                        Text = "Since the software uses logarithmic concentrations, a concentration of 0 mg NO3-N/L cannot be used directly. " +
                               "If a background measurement without added nitrate is required, a low concentration, such as 0.001 mg NO3-N/L, is recommended instead.",
                        TextWrapping = TextWrapping.Wrap,
                        MaxWidth = 420 // 420 Wordwrap extra +- 13 - 20 pixel chars
                    },
                    OkButtonContent = "OK"
                });

                return;
            }

            _model.AddPoint(Concentration);
        }

        private bool CanAddPoint(object obj)
        {
            if (_appInfrastructure.AppMode == AppMode.Loaded) return false;

            return true;
        }

        /// <summary>
        /// After the model deletes PointToDelete, the view list is rebuilt from the model and the
        /// line is redrawn.
        /// </summary>
        public void DeletePoint()
        {
            _model.DeletePoint(PointToDelete);
            CalibrationPoints = new ObservableCollection<NitrateCalibrationPoint>(_model.CalibrationPoints);

            UpdateCalibrationLinePoints();
        }

        /// <summary>
        /// Replaces the view list with the model's points for the selected calibration, taken as a
        /// NitrateCalibration, and redraws the line.
        /// </summary>
        private void LoadSelectedCalibrationPoints()
        {
            if (SelectedCalibration != null)
            {
                _model.LoadSelectedCalibrationPoints((SelectedCalibration.Calibration as NitrateCalibration));
                CalibrationPoints = new ObservableCollection<NitrateCalibrationPoint>(_model.CalibrationPoints);
                UpdateCalibrationLinePoints();
            }
        }

        /// <summary>
        /// For sensors that are neither Eh/ORP nor custom, it first records the calibration
        /// conditions on the sensor: the facet's manual pressure truncated to int, the temperature
        /// and the salinity. It then saves, adds by the new id, lists and selects a wrapper
        /// numbered by the calibration's id, applies it, and defers the experiment recalculation.
        /// </summary>
        private void ApplyNewCalibration()
        {
            if (((_model.Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType !=
                 BriteZaCommonSettingSensorType.EhOrpSensor) &&
                ((_model.Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType !=
                 BriteZaCommonSettingSensorType.CUSTOM))
            {
                (_model.Sensor as BriteZaMmmSensor).CalibrationPressure =
                    (int) (Sensor as SwBriteZaMmmSensor)._calibrationFacet.ManualPressureValue;
                (_model.Sensor as BriteZaMmmSensor).CalibrationTemp = _temperature;
                (_model.Sensor as BriteZaMmmSensor).Salinity = Salinity;
            }

            var id = _model.SaveNewCalibration();
            _model.AddCalibration(id);

            if (_model.SelectedBriteZaCalibration?.GetType() == typeof(NitrateCalibration) ||
                _model.SelectedBriteZaCalibration?.GetType() == typeof(BriteZaCalibration))
            {
                var a = _model.SelectedBriteZaCalibration;

                SelectedCalibration =
                    new BriteZaCalibrationDataViewModel(a, (int) a.Id);

                SelectedCalibration.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;

                Calibrations.Add(SelectedCalibration);

                // Held off while the new entry is selected and through ApplyOldCalibration, then
                // restored at the end of this method.
                SelectedCalibration.WarnAboutSelection = false;

                SelectedCalibration.IsSelected = true;

                SelectedCalibration.Calibration = SelectedCalibration.Calibration;
            }

            ApplyOldCalibration();

            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                _model.RecalibrateExperiment();
            }));

            // Throws if SelectedCalibration is null, that is, when the saved calibration was
            // neither BriteZa nor nitrate and no earlier selection existed.
            SelectedCalibration.WarnAboutSelection = true;
            OnPropertyChanged(() => IsCalibrated);
        }

        /// <summary>
        /// Needs a selected model calibration, at least 2 points with positive concentration for
        /// lab or 3 for the field modes, and not all concentrations equal. Field points 1, 1, 1
        /// fail; 0.001, 1, 10 pass. The equality test covers every point, non-positive ones
        /// included.
        /// </summary>
        private bool CanApplyCalibration(object obj)
        {
            if (_appInfrastructure.AppMode == AppMode.Loaded) return false;

            if ((_model.SelectedBriteZaCalibration == null) || (CalibrationPoints == null))
            {
                return false;
            }

            var validPointCount = CalibrationPoints.Count(p => p.Concentration > 0);
            var minPoints = DisplayLabCalibration ? 2 : 3;
            if (validPointCount < minPoints)
            {
                return false;
            }

            var concentration = CalibrationPoints.First().Concentration;
            return !CalibrationPoints.All(x => x.Concentration == concentration);
        }

        /// <summary>
        /// Expects SelectedCalibration to be set. It turns the stored calibration type back into
        /// the mode properties, applies the calibration on the dispatcher, reloads its points, and
        /// records the selection with the calibrations helper.
        /// </summary>
        protected override void ApplyOldCalibration()
        {
            BriteZaCalibration uCal = null;
            var calibration = SelectedCalibration.Calibration;

            if (calibration.GetType() == typeof(NitrateCalibration))
            {
                // A NitrateCalibration is converted so the switch and the apply step below always
                // work on a BriteZaCalibration.
                uCal = ((NitrateCalibration) calibration).ToBriteZaCalibration();
            }
            else
            {
                uCal = calibration as BriteZaCalibration;
            }

            // Set the relevant combo box, without warning disp or changing calibration type
            switch ((CalibrationType) uCal.Calibration_type)
            {
                // DisplayPointsCaution is cleared before each DisplayLabCalibration assignment so
                // the keep-or-clear dialog is skipped. Lab and MultiPoint zero all four
                // interference inputs, NitrateNewMultiPoint restores them from the calibration,
                // and Gain and any other type leave them as they are.
                case CalibrationType.Uinterference:
                    DisplayPointsCaution = false;
                    DisplayLabCalibration = true;
                    UseInterferenceCompensation = false;
                    InterferenceCx = 0;
                    InterferenceKij = 0;
                    InterferenceCx2 = 0;
                    InterferenceKij2 = 0;
                    break;

                case CalibrationType.MultiPoint:
                    DisplayPointsCaution = false;
                    DisplayLabCalibration = false;
                    UseInterferenceCompensation = false;
                    InterferenceCx = 0;
                    InterferenceKij = 0;
                    InterferenceCx2 = 0;
                    InterferenceKij2 = 0;
                    break;

                case CalibrationType.NitrateNewMultiPoint:
                    DisplayPointsCaution = false;
                    DisplayLabCalibration = false;
                    UseInterferenceCompensation = true;
                    InterferenceKij = uCal.Interference_Kij;
                    InterferenceCx = uCal.Interference_Cj;
                    InterferenceKij2 = uCal.Interference_Kij2;
                    InterferenceCx2 = uCal.Interference_Cj2;
                    break;

                case CalibrationType.Gain: // Legacy Nitrate Setting
                    DisplayPointsCaution = false;
                    DisplayLabCalibration = true; // Can't set gain, so set to Lab
                    UseInterferenceCompensation = false;
                    break;

                default:
                    DisplayPointsCaution = false;
                    DisplayLabCalibration = true; // Can't set gain, so set to Lab
                    UseInterferenceCompensation = false;
                    break;
            }

            // Needed when DisplayLabCalibration already had the target value: its setter then
            // returns before resetting the caution flag itself.
            DisplayPointsCaution = true;

            // Applied synchronously on the application dispatcher, before the stored points are
            // loaded.
            Application.Current.Dispatcher.Invoke(new Action(async () =>
            {
                _model.ApplyCalibration(uCal);
            }));

            // Set the calibration points from the database
            if (uCal != null
                && uCal.Points != null)
            {
                // Only calibrations that carry stored points replace the view's points.
                LoadSelectedCalibrationPoints();
            }

            _model.SelectedBriteZaCalibration = SelectedCalibration.Calibration as BriteZaCalibration;
            // NO3 and Eh/ORP sensors store the BriteZa selection; every other sensor type stores
            // the model's generic SelectedCalibration and also broadcasts MsgCalibrationChanged.
            if ((_model.Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.NO3 ||
                (_model.Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.EhOrpSensor)
            {
                // NO3 and Eh/ORP sensors record the BriteZa selection without broadcasting
                // MsgCalibrationChanged; the else branch records the model's generic selection and
                // does broadcast it.
                _appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, _model.SelectedBriteZaCalibration);

                // Invoking the current thread's own dispatcher runs the action right away, on this
                // thread.
                Dispatcher.CurrentDispatcher.Invoke(new Action(() =>
                {
                    _appInfrastructure.Messenger.Send<MsgAddComment>(new MsgAddComment(SteadyClock.Now,
                        Sensor.Name + ": Applied calibration " + _model.SelectedBriteZaCalibration.Id,
                        CommentType.Calibration));
                }));

                Application.Current.Dispatcher.Invoke(new Action(async () =>
                {
                    base.OnPropertyChanged(() => ChartXTitle);
                    base.OnPropertyChanged(() => KnownUnitTitle);
                    base.OnPropertyChanged(() => IsCalibrated);
                }));
            }
            else
            {
                _appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, _model.SelectedCalibration);
                Application.Current.Dispatcher.Invoke(new Action(async () =>
                {
                    _appInfrastructure.Messenger.Send<MsgCalibrationChanged>(new MsgCalibrationChanged());
                    _appInfrastructure.Messenger.Send<MsgAddComment>(new MsgAddComment(SteadyClock.Now,
                        Sensor.Name + ": Applied calibration " + _model.SelectedCalibration?.Id,
                        CommentType.Calibration));
                    base.OnPropertyChanged(() => ChartXTitle);
                    base.OnPropertyChanged(() => KnownUnitTitle);
                    base.OnPropertyChanged(() => IsCalibrated);
                }));
            }
        }

        /// <summary>
        /// Clears the model's points, the line and all curves. Outside Loaded mode it then
        /// re-enables calibrating.
        /// </summary>
        private void ClearAllPoints()
        {
            _model.ClearPoints();
            CalibrationLinePoints.Clear();

            Model1Curve?.Clear();
            Model2Curve?.Clear();
            Model3Curve?.Clear();
            OnPropertyChanged(() => DisplayFitLegend);


            if (_appInfrastructure.AppMode != AppMode.Loaded)
            {
                var tmpUnitsFromSensor = SensorsHelper.GetSensorUnits(Sensor);

                if (SelectedCalibration != null)
                {
                    var tmpUnitsFromCal = SelectedCalibration.Calibration.Unit;
                    string tmpDescFromCal =
                        EnumHelper<SensorUnit>.GetEnumDescription(tmpUnitsFromCal.ToString());
                    // With a calibration selected, calibrating is re-enabled only if its unit
                    // description matches the sensor's units or the model has no points; otherwise
                    // IsCalibratingAllowed is left as it was.
                    if (tmpDescFromCal == tmpUnitsFromSensor || _model.CalibrationPoints.Count == 0)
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

        /// <summary>
        /// The timers are null in Loaded mode, hence the null-conditional calls.
        /// </summary>
        private void AppInfrastructureOnCloseExperiment(object sender, EventArgs eventArgs)
        {
            _timer?.Stop();
            _updateFirestingStatusTimer?.Stop();
            _updatePressureStatusTimer?.Stop();
        }

        /// <summary>
        /// The polarisation, temperature and serial-number columns all show only for a BriteZa
        /// multimeter whose sensor is not Eh/ORP.
        /// </summary>
        public bool ShowCalibrationPolarisationColumn
        {
            get
            {
                if ((Device.DeviceType == DeviceType.BriteZaMultimeter)
                    && ((Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType !=
                        BriteZaCommonSettingSensorType.EhOrpSensor))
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
        /// Shown only when the BriteZa channel type is 1.
        /// </summary>
        public bool ShowCalibrationGainColumn
        {
            get
            {
                return (Device.DeviceType == DeviceType.BriteZaMultimeter)
                       && ((Sensor as BriteZaMmmSensor).channelType == 1);
            }
        }

        public bool ShowANumberColumn
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Salinity settings show only for the dissolved-gas types listed, so a nitrate sensor
        /// never shows them.
        /// </summary>
        public Visibility ShowSalinitySettings
        {
            get
            {
                if (Device.DeviceType == DeviceType.BriteZaMultimeter)
                {
                    if ((Sensor.Type == Suite.Device.Enums.SensorType.H2)
                        || (Sensor.Type == Suite.Device.Enums.SensorType.Sulf)
                        || (Sensor.Type == Suite.Device.Enums.SensorType.H2S)
                        || (Sensor.Type == Suite.Device.Enums.SensorType.N2O)
                        || (Sensor.Type == Suite.Device.Enums.SensorType.O2))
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
                return false;
            }
        }

        public bool ShowCalibrationTemperatureColumn
        {
            get
            {
                if ((Device.DeviceType == DeviceType.BriteZaMultimeter) && ((Sensor as SwBriteZaMmmSensor)
                        .BriteZaCommonSensorType != BriteZaCommonSettingSensorType.EhOrpSensor))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool ShowCalibrationSalinityColumn
        {
            get
            {
                if (Device.DeviceType == DeviceType.BriteZaMultimeter)
                {
                    if ((Sensor.Type == Suite.Device.Enums.SensorType.H2)
                        || (Sensor.Type == Suite.Device.Enums.SensorType.Sulf)
                        || (Sensor.Type == Suite.Device.Enums.SensorType.H2S)
                        || (Sensor.Type == Suite.Device.Enums.SensorType.N2O)
                        || (Sensor.Type == Suite.Device.Enums.SensorType.O2))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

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
                if ((Device.DeviceType == DeviceType.BriteZaMultimeter) && ((Sensor as SwBriteZaMmmSensor)
                        .BriteZaCommonSensorType != BriteZaCommonSettingSensorType.EhOrpSensor))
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
        /// The pressure column, like the temperature-and-pressure settings below, tests the exact
        /// BriteZaMmm device type rather than DeviceType.
        /// </summary>
        public bool ShowCalibrationPressureColumn
        {
            get
            {
                if (Device.GetType() == typeof(BriteZaMmm) && (Sensor as SwBriteZaMmmSensor)
                        .BriteZaCommonSensorType != BriteZaCommonSettingSensorType.EhOrpSensor)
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
        /// The calibration type column is shown only for NO3 sensors on a BriteZaMmm.
        /// </summary>
        public bool ShowCalibrationTypeColumn
        {
            get
            {
                if ((Device.GetType() == typeof(BriteZaMmm))
                    && (((Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType
                        .EhOrpSensor))
                    && (((SwBriteZaMmmSensor) Sensor).Type == Suite.Device.Enums.SensorType.NO3)
                   )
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
                if (Device.GetType() == typeof(BriteZaMmm) && (Sensor as SwBriteZaMmmSensor)
                        .BriteZaCommonSensorType != BriteZaCommonSettingSensorType.EhOrpSensor)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }

        public bool ShowManualPressureCtrl
        {
            get
            {
                if (Device.GetType() == typeof(BriteZaMmm))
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
        /// Set only by the OptodeSelectedTemperatureMode setter.
        /// </summary>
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
        /// Mirrored into the model on every set; UpdateOptodeStatus overwrites it each second while
        /// a sensor-backed source is chosen.
        /// </summary>
        public double Temperature
        {
            get => _temperature;
            set
            {
                _temperature = value;
                _model.Temperature = _temperature;
                OnPropertyChanged(() => Temperature);
            }
        }

        /// <summary>
        /// A real change always sends a comment message, even for null, but IsManualTemp is updated
        /// only for a non-null value. The model receives the selection too.
        /// </summary>
        public OptodeTemperatureViewModel OptodeSelectedTemperatureMode
        {
            get { return _optodeSelectedTemperatureMode; }
            set
            {
                // Imporntant to check first or infinate binding loop
                if (!ReferenceEquals(_optodeSelectedTemperatureMode, value))
                {
                    // Get warning message when on temperature changes
                    _appInfrastructure.Messenger.Send<MsgAddComment>(new MsgAddComment(SteadyClock.Now,
                        Sensor.Name + ": Temperature mode changed to: " + value?.Name,
                        CommentType.Calibration));
                    _optodeSelectedTemperatureMode = value;
                    if (_optodeSelectedTemperatureMode != null)
                    {
                        IsManualTemp =
                            _optodeSelectedTemperatureMode.Name == "Constant-user defined";
                    }

                    _model.OptodeSelectedTemperatureMode = _optodeSelectedTemperatureMode;
                    OnPropertyChanged(() => OptodeSelectedTemperatureMode);
                }
            }
        }

        /// <summary>
        /// Null is ignored. A real change updates IsManualPressure and sends a comment message;
        /// UpdatePressureStatus reads the selection on each tick.
        /// </summary>
        public OptodePressureViewModel OptodeSelectedPressureMode
        {
            get { return _optodeSelectedPressureMode; }
            set
            {
                if (value == null)
                {
                    return;
                }

                if (!ReferenceEquals(_optodeSelectedPressureMode, value))
                {
                    _optodeSelectedPressureMode = value;
                    if (_optodeSelectedPressureMode != null)
                    {
                        IsManualPressure =
                            _optodeSelectedPressureMode.Name == "Constant-user defined";
                    }

                    _appInfrastructure.Messenger.Send<MsgAddComment>(new MsgAddComment(SteadyClock.Now,
                        Sensor.Name + ": Pressure mode changed to: " + value.Name,
                        CommentType.Instruments));
                    OnPropertyChanged(() => OptodeSelectedPressureMode);
                }
            }
        }

        /// <summary>
        /// Both lists are filled and pruned by UpdateTemperatureModes and UpdatePressureModes,
        /// which also pick the default selection from them.
        /// </summary>
        public ObservableCollection<OptodeTemperatureViewModel> TemperatureSensors { get; set; }
        public ObservableCollection<OptodePressureViewModel> PressureSensors { get; set; }
    }
}
