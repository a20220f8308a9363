/*
 * Drives the calibration screen for one sensor. It mirrors the model's calibration points into
 * observable collections for a chart, computes a two-point fitted line and padded axis bounds, and
 * saves and applies calibrations. Model events keep these collections in step with the model:
 * PointAdded, CalibrationRetrieved, ClearAllCalibrationPoints and LightCalibrationChanged. Light
 * sensors use a separate path based on measured light-on and light-off signals. A redox one-point
 * mode fills Concentration with a reference millivolt value computed from Temperature. Outside
 * Loaded mode, a timer refreshes the live sensor reading every 500 ms until the experiment closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Infrastructure;
using Suite.Infrastructure.Converters;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Events;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Calibration.Events;
using static Suite.Module.Calibration.Events.EventHandlers;
using Suite.Module.Calibration.Helpers;
using Suite.Module.Calibration.Models;
using Suite.Module.Calibration.ViewModels.DataViewModels;
using Suite.Module.Calibration.Views;
using Suite.Utilities.Helpers;
using Telerik.Windows.Controls;
using Suite.Utilities.ViewModel;
using Math = System.Math;
namespace Suite.Module.Calibration.ViewModels
{
    /// <summary>
    /// Extends the shared calibration base with N-point specifics: the fitted-line chart, a
    /// concentration picker dialog, light on/off capture and redox one-point entry.
    /// </summary>
    public class SensorNCalibrationViewModel : ACalibrationViewModel
    {
        #region [Private]
 
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly SensorNCalibrationModel _model;
 
        /// <summary>
        /// One dialog window is created per view model and reused by every OpenConcentrationWindow
        /// call. Its header, content, owner and styling are set again before each ShowDialog.
        /// </summary>
        private readonly RadWindow _radWindow = new RadWindow();
 
        /// <summary>
        /// Held as an int, so the Salinity setter truncates any fraction before storing and pushing
        /// it.
        /// </summary>
        private int _salinity;
        /// <summary>
        /// Starts at 20, so the first redox reference value is 423.896508 mV when one-point mode is
        /// switched on.
        /// </summary>
        private double _temperature = 20;
 
        // 控制标准模式 or 单次校准点模式触发
        private bool useOnePointCalibration;
 
        /// <summary>
        /// Measured points shown as the chart's scatter series. Light sensors may share this
        /// instance with _calibrationLinePoints.
        /// </summary>
        private ObservableCollection<CalibrationPoint> _calibrationPoints;
        /// <summary>
        /// Holds either the two endpoints of the selected calibration's line or, for light sensors,
        /// the same collection as the measured points.
        /// </summary>
        private ObservableCollection<CalibrationPoint> _calibrationLinePoints;
 
        #region Light Calibration
 
        private bool _isLightOn;
        /// <summary>
        /// Stays null when the app is in Loaded mode, because the constructor creates it only
        /// outside that mode. Any later use must therefore check for null.
        /// </summary>
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// These four bounds are written only by RecalculateMinMax and bound to the chart axes.
        /// </summary>
        private double _minimumY;
        private double _maximumY;
        private double _minimumX;
        private double _maximumX;
        /// <summary>
        /// Raw signals captured with the light on and off. They are filled from the stored light
        /// calibration or from CalibrateLightOn/Off and passed to ApplyLightSensorCalibration.
        /// </summary>
        private double _lightOnSignal;
        private double _lightOffSignal;
 
        #endregion
 
        #endregion [Private]
 
        #region [Constructor]
        /// <summary>
        /// Model event handlers are attached before the loaders run. Both collections must exist
        /// before LoadCalibrationPoints, because it adds to CalibrationPoints and may alias
        /// CalibrationLinePoints to it.
        /// </summary>
        public SensorNCalibrationViewModel(IAppInfrastructure appInfrastructure, SensorNCalibrationModel model) : base(appInfrastructure, model)
        {
            _model = model;
            _appInfrastructure = appInfrastructure;
            _model.PointAdded += ModelOnPointAdded;
            _model.CalibrationRetrieved += ModelOnCalibrationRetrieved;
            _model.ClearAllCalibrationPoints += ModelOnClearAllCalibrationPoints;
            _model.LightCalibrationChanged += ModelOnLightCalibrationChanged;
            _appInfrastructure.CloseExperiment += AppInfrastructureOnCloseExperiment;
            OpenConcentrationWindowCommand = new RelayCommand(param => OpenConcentrationWindow());
            AddPointCommand = new RelayCommand(param => AddPoint(), CanAddPoint);
            ApplyCalibrationCommand = new RelayCommand(parm => ApplyNewCalibration(), CanApplyCalibration);
            ClearAllPointsCommand = new RelayCommand(param => ClearAllPoints());
            CalibrateLightOnCommand = new RelayCommand(param => CalibrateLightOn(), CanCalibrateLight);
            CalibrateLightOffCommand = new RelayCommand(param => CalibrateLightOff(), CanCalibrateLight);
            ApplyLightSensorCalibrationCommand = new RelayCommand(param => ApplyLightSensorCalibration(), CanApplyLightSensorCalibration);
            CalibrationPoints = new ObservableCollection<CalibrationPoint>();
            CalibrationLinePoints = new ObservableCollection<CalibrationPoint>();
            LoadCalibrationData();
            LoadCalibrationPoints();
            // The concentration view is resolved once here and reused as content of the same
            // dialog on every open. Its DataContext must be a ConcentrationViewModel, because
            // OpenConcentrationWindow casts it.
            ConcentrationView = (ConcentrationView)DependencyResolver.Instance.Get<ConcentrationView>(_appInfrastructure.AppContext);
            SetLastCalibration();
            // In Loaded mode no timer is created and IsCalibratingAllowed and
            // CanRetrieveLastCalibration are not set here. The command predicates also return
            // false in that mode.
            if (_appInfrastructure.AppMode != AppMode.Loaded)
            {
                IsCalibratingAllowed = true;
                CanRetrieveLastCalibration = true;
                // 设定计时器，定期更新传感器读数
                _timer = new DispatcherTimer();
                // The tick only raises a change notification. The binding then re-reads
                // SensorLastValue, which queries the sensor's last value each time.
                _timer.Tick += delegate
                {
                    OnPropertyChanged(() => SensorLastValue);
                };
                _timer.Interval = TimeSpan.FromMilliseconds(500);
                _timer.Start();
            }
            // Every update from the calibrations helper replaces the list contents with fresh
            // wrappers. They are numbered from 1 again and each is subscribed to the selection
            // request handler.
            _appInfrastructure.CalibrationsHelper.Updated += (s, e) =>
            {
                Calibrations.Clear();
                foreach (var calib in GetCalibations())
                    Calibrations.Add(calib);
            };
            // A device change can alter the sensor's name and calibration state, so the handler
            // refreshes those two bindings.
            _appInfrastructure.Messenger.Register<Infrastructure.Messages.MsgDeviceChanged>(this, onDeviceChanged);
        }
        /// <summary>
        /// Dispatcher.Invoke runs the notifications synchronously on the application's UI
        /// dispatcher, whichever thread delivers the message.
        /// </summary>
        private void onDeviceChanged(Infrastructure.Messages.MsgDeviceChanged message)
        {
            //trigger redraw
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                OnPropertyChanged(() => SensorName);
                OnPropertyChanged(() => IsCalibrated);
            }));



        }
        /// <summary>
        /// Finds the experiment device whose Id matches this view model's Device. It asks the
        /// helper for that device's last calibration for this sensor, looked up by serial number.
        /// The result is wrapped at position 0 and marked " - Imported" in its comment. If several
        /// devices share the Id, the last match wins.
        /// </summary>
        private void SetLastCalibration()
        {
            foreach (var dev in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (dev.Device.Id == Device.Id)
                {
                    var lastCalibration = _appInfrastructure.CalibrationsHelper.GetLastCalibration(dev.Device.SerialNumber, Sensor);
                    if (lastCalibration != null)
                    {
                        var x = new NPointCalibrationDataViewModel(lastCalibration, 0);
                        x.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;
                        LastCalibration = x;
                        LastCalibration.Comment += " - Imported";
                        LastCalibration.Calibration = lastCalibration;
                    }
                }
            }
        }
        #endregion [Constructor]
 
        #region [Public Methods and Properties]
 
        /// <summary>
        /// Example: the unit enum's description wrapped in parentheses, such as "(mV)" if the
        /// description is "mV".
        /// </summary>
        public string KnownUnitTitle => "(" + EnumHelper<SensorUnit>.GetEnumDescription(Sensor.Unit.ToString()) + ")";
        public double Concentration
        {
            // Reads and writes go straight to the model. The view model keeps no copy, so the
            // model's value is the only state.
            get { return _model.Concentration; }
            set
            {
                _model.Concentration = value;
                OnPropertyChanged(() => Concentration);
            }
        }
        /// <summary>
        /// Label for the button that opens the concentration dialog. H2S and Sulf share one label,
        /// and sensor types without a calculator get an empty string.
        /// </summary>
        public string ConcentrationTableButtonText
        {
            get
            {
                switch (Sensor.Type)
                {
                    case Suite.Device.Enums.SensorType.N2O:
                        return "N₂O table.";
                    case Suite.Device.Enums.SensorType.H2S:
                    case Suite.Device.Enums.SensorType.Sulf:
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
        /// Uses Hidden rather than Collapsed for other sensor types, so the button keeps its layout
        /// space while invisible.
        /// </summary>
        public Visibility CanCalculateConcentration
        {
            get
            {
                switch (Sensor.Type)
                {
                    case Suite.Device.Enums.SensorType.H2:
                        return Visibility.Visible;
                    case Suite.Device.Enums.SensorType.H2S:
                    case Suite.Device.Enums.SensorType.Sulf:
                        return Visibility.Visible;
                    case Suite.Device.Enums.SensorType.N2O:
                        return Visibility.Visible;
                    case Suite.Device.Enums.SensorType.O2:
                        return Visibility.Visible;

                    default:
                        return Visibility.Hidden;
                }
            }
        }
 
        public ObservableCollection<CalibrationPoint> CalibrationPoints
        {
            get { return _calibrationPoints; }
            set
            {
                _calibrationPoints = value;
                OnPropertyChanged(() => CalibrationPoints);
            }
        }
        public ObservableCollection<CalibrationPoint> CalibrationLinePoints
        {
            get { return _calibrationLinePoints; }
            set
            {
                _calibrationLinePoints = value;
                OnPropertyChanged(() => CalibrationLinePoints);
            }
        }
        /// <summary>
        /// Formats the sensor's latest raw value for display. The constructor's timer triggers a
        /// re-read every 500 ms.
        /// </summary>
        public string SensorLastValue => ValueConverter.SignalVisualValue(_model.Sensor.GetLastValue());
        /// <summary>
        /// Light sensor points are plotted at -1 (off) and 1 (on) on the X axis. All other types
        /// plot against the known value in the sensor's unit.
        /// </summary>
        public string ChartXTitle => Sensor.Type == Suite.Device.Enums.SensorType.Light ? "Light Off (-1), Light On (1)" : "Known Value (" + EnumHelper<SensorUnit>.GetEnumDescription(Sensor.Unit.ToString()) + ")";
 
        #region Calculated Axis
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
        #endregion
 
        #region Light Sensor
 
        public double LightOnSignal
        {
            get { return _lightOnSignal; }
            set
            {
                _lightOnSignal = value;
                OnPropertyChanged(() => LightOnSignal);
            }
        }
 
        public double LightOffSignal
        {
            get { return _lightOffSignal; }
            set
            {
                _lightOffSignal = value;
                OnPropertyChanged(() => LightOffSignal);
            }
        }
 
        #endregion
 
        #region [Point Methods]
 
        /// <summary>
        /// Has no public getter. The view sets it to the row to remove just before calling
        /// DeletePoint.
        /// </summary>
        public CalibrationPoint PointToDelete { private get; set; }
 
        #endregion [Point Methods]
 
        #region [Commands]
 
        public ICommand OpenConcentrationWindowCommand { get; private set; }
        public ICommand AddPointCommand { get; private set; }
        public ICommand ClearAllPointsCommand { get; private set; }
        public ICommand ApplyCalibrationCommand { get; private set; }
        public ICommand CalibrateLightOnCommand { get; private set; }
        public ICommand CalibrateLightOffCommand { get; private set; }
        public ICommand ApplyLightSensorCalibrationCommand { get; private set; }
 
        #endregion [Commands]
 
        #region [Light Sensor Calibration]
 
        /// <summary>
        /// The light sensor's on/off events, hooked in LoadCalibrationData, drive this property. It
        /// is private-set so the UI only reflects the sensor's state.
        /// </summary>
        public bool IsLightOn {
            get { return _isLightOn; }
            private set
            {
                _isLightOn = value;
                OnPropertyChanged("IsLightOn");
            }
        }
        #endregion
 
        #endregion [Public Methods and Properties]
 
        #region [Private Methods]
        /// <summary>
        /// Appends the model's new point, then redraws the fitted line and recomputes the axis
        /// bounds.
        /// </summary>
        private void ModelOnPointAdded(object sender, PointEventArgs eventArgs)
        {
            CalibrationPoints.Add(eventArgs.Point);
            UpdateCalibrationLinePoints();
        }
        /// <summary>
        /// Clears the line, and rebuilds it only when there are at least two points and the model
        /// has a selected calibration. The line is evaluated at the smallest (x) and largest (max)
        /// known concentration as Intercept + Slope * concentration. Example: intercept 2, slope
        /// 0.5, points at 10 and 40 give (10, 7) and (40, 22). Axis bounds are recomputed in every
        /// case, even when the line stays empty.
        /// </summary>
        private void UpdateCalibrationLinePoints() {
            CalibrationLinePoints.Clear();
            if (CalibrationPoints.Count >= 2 && _model.SelectedCalibration != null)
            {
                //绘制函数 
                //min 
                var x = CalibrationPoints[0].Concentration;
                var max = CalibrationPoints[0].Concentration;
                foreach(CalibrationPoint point in CalibrationPoints){
                    if (point.Concentration > max)
                    {
                        max = point.Concentration;
                    }
                    if (point.Concentration < x) {
                        x = point.Concentration;
                    }
                }
                if (_model.SelectedCalibration != null) {
                    var calibration = _model.SelectedCalibration;
                    var sig = calibration.Intercept + calibration.Slope * x;
                    var sig2 = calibration.Intercept + calibration.Slope * max;
                    CalibrationLinePoints.Add(new CalibrationPoint() { Concentration = x, Signal = sig });
                    CalibrationLinePoints.Add(new CalibrationPoint() { Concentration = max, Signal = sig2 });
                }
                
               
            }
            RecalculateMinMax();
        }
        /// <summary>
        /// Bounds come from the measured points only. The first point seeds all four values. Y is
        /// padded by 10% of its range and widened to whole numbers; X is padded by 5% and rounded
        /// to 4 decimals. Example: signals 3..13 give Y 2..14, and concentrations 0..100 give X
        /// -5..105. With no points, all values start at 0 and end as -1..1.
        /// </summary>
        private void RecalculateMinMax()
        {
            double maxY = 0, minY = 0, maxX = 0, minX = 0;
            var cont = 0;
            foreach (var point in CalibrationPoints)
            {
                if (cont == 0)
                {
                    minY = maxY = point.Signal;
                    minX = maxX = point.Concentration;
                    cont++;
                }
                double sig = point.Signal;
                double conc = point.Concentration;
                if (sig < minY)
                    minY = sig;
                if (sig > maxY)
                    maxY = sig;
                if (conc < minX)
                    minX = conc;
                if (conc > maxX)
                    maxX = conc;
            }
            var injY = Math.Abs(maxY - minY) * 0.1;
            minY = Math.Floor(minY - injY);
            maxY = Math.Ceiling(maxY + injY);
            var injX = Math.Abs(maxX - minX) * 0.05;
            //round result because of radchart sometims shows 8 decimal char
            minX = Math.Round(minX - injX, 4);
            maxX = Math.Round(maxX + injX, 4);
            //if minimum and maximum are the same increment the maximum in order to avoid 0 division
            if (minY.Equals(maxY))
            {
                minY--;
                maxY++;
            }
            if (minX.Equals(maxX))
            {
                minX--;
                maxX++;
            }
            MinimumY = minY;
            MaximumY = maxY;
            MinimumX = minX;
            MaximumX = maxX;
        }

        /// <summary>
        /// Re-reads the model's points and appends them to the current collection, then redraws the
        /// line and bounds.
        /// </summary>
        private void ModelOnCalibrationRetrieved(object sender, EventArgs eventArgs)
        {
            LoadCalibrationPoints();
        }
        /// <summary>
        /// Clears only the scatter collection. The line points and axis bounds stay as they are
        /// until the next redraw.
        /// </summary>
        private void ModelOnClearAllCalibrationPoints(object sender, EventArgs eventArgs)
        {
            CalibrationPoints.Clear();
        }
        /// <summary>
        /// Does nothing when the model has no point list. For light sensors, the line collection
        /// becomes the very same instance as the points, so the chart joins the measured points
        /// directly. Other sensors get the fitted line from the selected calibration.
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
                    UpdateCalibrationLinePoints();
                }
                RecalculateMinMax();
            }
        }
        /// <summary>
        /// Light sensors need their sensor-specific part to be LightSensorSpecific; any other type
        /// makes the cast throw. Stored on/off signals are copied only when both have values.
        /// Non-light sensors get their saved calibrations listed instead.
        /// </summary>
        private void LoadCalibrationData()
        {
            if (_model.Sensor.Type == Suite.Device.Enums.SensorType.Light)
            {
                var lightSensor = (LightSensorSpecific)_model.Sensor.SensorSpecific;
                lightSensor.LightToOnChanged += (a, c) => { IsLightOn = true; };
                lightSensor.LightToOffChanged += (s, e) => { IsLightOn = false; };
                if (lightSensor.LightOnSignal.HasValue && lightSensor.LightOffSignal.HasValue)
                {
                    LightOnSignal = lightSensor.LightOnSignal.Value;
                    LightOffSignal = lightSensor.LightOffSignal.Value;
                }
            }
            else
            {
                Calibrations = new ObservableCollection<ICalibrationDataViewModel>(GetCalibations());
            }
        }
        /// <summary>
        /// Wraps each model calibration in model order with positions starting at 1. A calibration
        /// that is not an NPointCalibration becomes null through the 'as' cast and is wrapped that
        /// way. A null model list yields an empty sequence.
        /// </summary>
        private IEnumerable<ICalibrationDataViewModel> GetCalibations()
        {
            IList<ICalibrationDataViewModel> calibrationModel = new List<ICalibrationDataViewModel>();
            var pos = 1;
            if (_model.Calibrations != null)
            {
                foreach (var calib in _model.Calibrations)
                {
                    var x = new NPointCalibrationDataViewModel(calib as NPointCalibration, pos);
                    x.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;
                    calibrationModel.Add(x);
                    pos++;
                }
            }
            return calibrationModel;
        }
        /// <summary>
        /// Passes a new list copied from the current points, so the model gets a snapshot that
        /// later edits to the UI collection do not change.
        /// </summary>
        public void UpdateCalibrationData(ICalibration calibration)
        {
            _model.UpdateCalibrationComment(calibration, new List<CalibrationPoint>(CalibrationPoints));
        }
 
        /// <summary>
        /// Sets up the shared dialog for the sensor type, then configures the shared
        /// ConcentrationViewModel with the sensor's unit and calculator type. It refreshes the
        /// value before showing the dialog modally. If the user confirms, the chosen value is
        /// copied into Concentration.
        /// </summary>
        private void OpenConcentrationWindow()
        {
            switch (Sensor.Type)
            {
                case Suite.Device.Enums.SensorType.H2:
                    _radWindow.Header = _radWindow.Header = "Get H₂ value";
                    break;
                case Suite.Device.Enums.SensorType.H2S:
                case Suite.Device.Enums.SensorType.Sulf:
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
            // SingleOrDefault gives null when no window is active and throws if more than one
            // reports IsActive.
            _radWindow.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            _radWindow.IsTopmost = true;
            _radWindow.BorderThickness = new Thickness(2d);
            _radWindow.BorderBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
            var concentrationViewModel = (ConcentrationViewModel)ConcentrationView.DataContext;
            concentrationViewModel.SetUnits(_model.Sensor.Unit);
            concentrationViewModel.SetCalculatorType(_model.Sensor.Type.ToCalculatorType());
            concentrationViewModel.UpdateConcentration();
            concentrationViewModel.CloseWindow += (a, c) => { _radWindow.Close(); };
            concentrationViewModel.SetConcentration += (a, c) =>
            {
                Concentration = concentrationViewModel.Concentration;
                _radWindow.Close();
            };
            // ShowDialog blocks until one of the two handlers above, or the user, closes the
            // window.
            _radWindow.ShowDialog();
        }
 
        /// <summary>
        /// In redox one-point mode the model also receives the temperature behind the computed
        /// reference value. Every other case records the point at Concentration alone.
        /// </summary>
        private void AddPoint()
        {
            // 如果是氧化还原电势 + 单次电势模式
            if (Sensor.Type == Suite.Device.Enums.SensorType.Redox && UseOnePointCalibration) {
                _model.AddPointRedox(Concentration, Temperature);
            }
            else {
                _model.AddPoint(Concentration);
            }
        }
        /// <summary>
        /// Adding points is blocked only in Loaded mode and allowed otherwise.
        /// </summary>
        private bool CanAddPoint(object obj)
        {
            if (_appInfrastructure.AppMode == AppMode.Loaded)
                return false;
            return true;
        }
        /// <summary>
        /// The model removes PointToDelete. The UI collection is then replaced by a fresh copy of
        /// the model's list rather than edited in place, and the line is redrawn.
        /// </summary>
        public void DeletePoint()
        {
            _model.DeletePoint(PointToDelete);
            CalibrationPoints = new ObservableCollection<CalibrationPoint>(_model.CalibrationPoints);
            UpdateCalibrationLinePoints();
        }
        /// <summary>
        /// Asks the model to load the selected calibration's points, then copies them into a new UI
        /// collection and redraws. It does nothing when no calibration is selected.
        /// </summary>
        private void LoadSelectedCalibrationPoints()
        {
            if (SelectedCalibration != null)
            {
                _model.LoadSelectedCalibrationPoints(SelectedCalibration.Calibration as NPointCalibration);
                CalibrationPoints = new ObservableCollection<CalibrationPoint>(_model.CalibrationPoints);
                UpdateCalibrationLinePoints();
            }
        }
        /// <summary>
        /// Order matters. The new calibration is saved for its id and added to the model, then
        /// wrapped using that id as its position. It is appended to the list and marked selected
        /// while selection warnings are off. Its points are applied and reloaded, the experiment is
        /// recalibrated, and only then are warnings re-enabled. The direct casts throw if the
        /// model's selected calibration is not an NPointCalibration.
        /// </summary>
        private void ApplyNewCalibration()
        {
            var newId = _model.SaveNewCalibration();
            _model.AddCalibration(newId);
            SelectedCalibration = new NPointCalibrationDataViewModel((NPointCalibration)_model.SelectedCalibration, (int)_model.SelectedCalibration.Id);
            SelectedCalibration.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;
            Calibrations.Add(SelectedCalibration);
            SelectedCalibration.WarnAboutSelection = false;
            SelectedCalibration.IsSelected = true;
            SelectedCalibration.Calibration = SelectedCalibration.Calibration as NPointCalibration;
            ApplyOldCalibration();
            _model.RecalibrateExperiment();
            SelectedCalibration.WarnAboutSelection = true;
            OnPropertyChanged(() => IsCalibrated);
        }
        /// <summary>
        /// Needs the model to have a selected calibration and at least two points whose
        /// concentrations are not all equal. Example: concentrations 5 and 5 give false, while 5
        /// and 10 give true. Always false in Loaded mode.
        /// </summary>
        private bool CanApplyCalibration(object obj)
        {
            if (_appInfrastructure.AppMode == AppMode.Loaded)
                return false;
            if (_model.SelectedCalibration != null && (CalibrationPoints != null && CalibrationPoints.Count >= 2))
            {
                var val = CalibrationPoints.First().Concentration;
                return !CalibrationPoints.All(x => x.Concentration == val);
            }
            return false;
        }
        /// <summary>
        /// Throws when the selected calibration is not an NPointCalibration. Otherwise its points
        /// are appended to the model's list before the model applies the calibration. The UI is
        /// then refreshed from the model, along with the unit-dependent titles and IsCalibrated.
        /// </summary>
        protected override void ApplyOldCalibration()
        {
            var temp = SelectedCalibration.Calibration as NPointCalibration;
            if (temp == null)
                throw new ArgumentNullException(nameof(temp));
            _model.CalibrationPoints.AddRange(temp.Points);
            _model.ApplyCalibration(temp);
            LoadSelectedCalibrationPoints();
            OnPropertyChanged(() => ChartXTitle);
            OnPropertyChanged(() => KnownUnitTitle);
            OnPropertyChanged(() => IsCalibrated);
        }
        /// <summary>
        /// The model clears its points. Locally only the line collection is cleared here. Outside
        /// Loaded mode, calibrating is allowed again when no calibration is selected, when the
        /// selected calibration's unit description equals the sensor's unit text, or when the model
        /// has no points left.
        /// </summary>
        private void ClearAllPoints()
        {
            _model.ClearPoints();
            CalibrationLinePoints.Clear(); if (_appInfrastructure.AppMode != AppMode.Loaded)
            {
                string sensorUnit = SensorsHelper.GetSensorUnits(Sensor);
                if (SelectedCalibration != null)
                {
                    if (EnumHelper<SensorUnit>.GetEnumDescription(SelectedCalibration.Calibration.Unit.ToString()) == sensorUnit ||
                        _model.CalibrationPoints.Count == 0)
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
        #region Light Sensor
        /// <summary>
        /// Hands the captured on and off signals to the model, then refreshes IsCalibrated.
        /// </summary>
        private void ApplyLightSensorCalibration()
        {
            _model.ApplyLightSensorCalibration(LightOnSignal, LightOffSignal);
            OnPropertyChanged(() => IsCalibrated);
        }
        private bool CanApplyLightSensorCalibration(object obj)
        {
            return _model.CanApplyLightSensorCalibration;
        }
        /// <summary>
        /// Copies the new signals only when both are set, and always rebuilds the plotted points.
        /// The extra notifications repeat those already raised by the two setters.
        /// </summary>
        private void ModelOnLightCalibrationChanged(object sender, EventArgs eventArgs)
        {
            var lightSensor = (LightSensorSpecific)_model.Sensor.SensorSpecific;
            if (lightSensor.LightOnSignal != null && lightSensor.LightOffSignal != null)
            {
                LightOnSignal = (double)lightSensor.LightOnSignal;
                LightOffSignal = (double)lightSensor.LightOffSignal;
            }
            UpdateLightCalibrationPoints();
            OnPropertyChanged(() => LightOnSignal);
            OnPropertyChanged(() => LightOffSignal);
        }
        /// <summary>
        /// A single new collection is assigned to both properties, so the chart's line and scatter
        /// share it. Each model point is copied into a new CalibrationPoint with its Time,
        /// Concentration and Signal.
        /// </summary>
        private void UpdateLightCalibrationPoints()
        {
            CalibrationLinePoints = CalibrationPoints = new ObservableCollection<CalibrationPoint>();
            foreach (var point in _model.CalibrationPoints)
            {
                var newPoint = new CalibrationPoint { Time = point.Time, Concentration = point.Concentration, Signal = point.Signal };
                CalibrationPoints.Add(newPoint);
            }
            RecalculateMinMax();
        }
        private void CalibrateLightOff()
        {
            // The model takes the measurement and returns the signal, which updates the bound
            // LightOffSignal.
            LightOffSignal = _model.CalibrateLightOff();
        }
        private void CalibrateLightOn()
        {
            LightOnSignal = _model.CalibrateLightOn();
        }
        /// <summary>
        /// Like the other command predicates, it returns false only in Loaded mode.
        /// </summary>
        private bool CanCalibrateLight(object obj)
        {
            if (_appInfrastructure.AppMode == AppMode.Loaded)
                return false;
            return true;
        }
        private void AppInfrastructureOnCloseExperiment(object sender, EventArgs eventArgs)
        {
            // The null check is needed because the timer is never created in Loaded mode.
            _timer?.Stop();
        }
 
        #endregion
 
        /// <summary>
        /// These fixed false flags hide the listed columns and controls for this sensor family.
        /// </summary>
        public bool ShowManualPressureCtrl { get { return false; } }
        public bool ShowCalibrationPolaristationColumn
        {
            get { return false; }
        }
        public bool ShowCalibrationGainColumn
        {
            get { return false; }
        }
        public bool ShowCalibrationTempCompensationANumberColumn
        {
            get { return false; }
        }
        public bool ShowCalibrationPressureColumn
        {
            get { return false; }
        }
        public bool ShowCalibrationTemperatureColumn
        {
            get { return false; }
        }
        public bool ShowCalibrationRelativeHumidityColumn
        {
            get { return false; }
        }
        public bool ShowCalibrationSalinityColumn
        {
            get { return false; }
        }
        public bool ShowSensorSerialNumberColumn
        {
            get { return false; }
        }
        public Visibility ShowTemperatureAndPressureSettings
        {
            get
            {
                // Only the one multimeter device type shows these settings; all others collapse
                // them.
                if (Device.DeviceType == DeviceType.BriteZaMultimeter)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Turning the mode on clears every point and replaces Concentration with the reference mV
        /// for the current Temperature. Turning it off leaves Concentration as it was. The
        /// temperature entry's visibility follows this flag.
        /// </summary>
        public bool UseOnePointCalibration {
            get {
                return useOnePointCalibration;
            }
            set {
                useOnePointCalibration = value;
                if (useOnePointCalibration) {
                    ClearAllPoints();
                    CalculateRedoxMv();
                }
                OnPropertyChanged(() => DisplayTemperatureEntry);
                OnPropertyChanged(() => UseOnePointCalibration);
            }
        }

        // 温度切换，校准物对应的mV值
        private void CalculateRedoxMv() {
            var x = Temperature;
            var a = 1.7e-5 * Math.Pow(x, 3);
            var b = 5.758e-3 * Math.Pow(x, 2);
            var c = 5.95416e-1 * x;
            var d = 437.972028;
            var res = a - b - c + d;
            Concentration = res;
        }

        /// <summary>
        /// Shows the redox controls only for Redox sensors and collapses them for all others.
        /// </summary>
        public Visibility IsRedoxSensor {
            get {
                if (Sensor.Type == Suite.Device.Enums.SensorType.Redox)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The reference value is recomputed only in one-point mode, and only after Temperature has
        /// raised its own change notification.
        /// </summary>
        public double Temperature {
            get {
                return _temperature;
            }
            set {
                _temperature = value;
                OnPropertyChanged(() => Temperature);
                if (useOnePointCalibration) {
                    CalculateRedoxMv();
                }
            }
        }
        public Visibility DisplayTemperatureEntry {
            get {
                if (UseOnePointCalibration)
                    return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }
        public Visibility ShowSalinitySettings
        {
            get
            {
                // Shown only on the one multimeter device type and for the five gas sensor types
                // listed.
                if (Device.DeviceType == DeviceType.BriteZaMultimeter)
                    if (Sensor.Type == Suite.Device.Enums.SensorType.H2 || Sensor.Type == Suite.Device.Enums.SensorType.H2S || Sensor.Type == Suite.Device.Enums.SensorType.Sulf || Sensor.Type == Suite.Device.Enums.SensorType.O2 || Sensor.Type == Suite.Device.Enums.SensorType.N2O)
                        return Visibility.Visible;
                return Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Stored as an int, so fractional input is truncated: 35.7 becomes 35. The value is pushed
        /// to the sensor only on BriteZaMmm devices, and not for the temp/press sensor type.
        /// </summary>
        public double Salinity
        {
            get { return _salinity; }
            set
            {
                _salinity = (int)value;
                OnPropertyChanged(() => Salinity);
                // Compares exact runtime types, so a subclass of that device class would not
                // match. The sensor cast that follows throws if the sensor is not of that sensor
                // class.
                if (Device.GetType() == typeof(Suite.Device.BriteZa.BriteZaDevice.BriteZaMmm))
                {
                    if (((Suite.Device.BriteZa.BriteZaDevice.SwBriteZaMmmSensor)Sensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.temperature)//temp press
                        ((Sensor)((Suite.Device.BriteZa.BriteZaDevice.SwBriteZaMmmSensor)Sensor)).Salinity = _salinity;
                }
                
            }
        }

        /// <summary>
        /// Set once in the constructor from the dependency resolver. OpenConcentrationWindow reuses
        /// it as the dialog content and takes its DataContext.
        /// </summary>
        private ConcentrationView ConcentrationView { get; }
 
        #endregion [Private Methods]
    }
}
