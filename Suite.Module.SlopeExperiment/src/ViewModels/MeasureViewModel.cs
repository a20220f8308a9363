/*
 * Presents one slope measurement to the view. Calculation results are rounded to three decimals
 * and turned into invariant-culture text, and interval bounds are converted between the model's
 * milliseconds and the seconds shown on screen. Setting an interval bound writes it into the
 * model, recalculates, and rebuilds the matching line. The constructor subscribes to model events.
 * The results event re-raises property notifications, the point events refill the chart
 * collections, and the light and measuring events are forwarded as this class's own events.
 * Commands hand their work to the model, and Update and Save as new copy Name into it first.
 */
using Suite.Utilities.ViewModel;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Common.ViewModels;
using Suite.Module.Common.Views;
using Suite.Module.SlopeExperiment.Models;
using Telerik.Windows.Controls;

namespace Suite.Module.SlopeExperiment.ViewModels
{
    /// <summary>
    ///     Represents a View Model for <see cref="Views.MeasureView"/> usercontrol.
    /// </summary>
    public class MeasureViewModel : Suite.Infrastructure.ViewModels.ViewModelBase
    {
        /// <summary>
        /// Shared with the overview screen. OverviewViewModel wraps each of its measure models in
        /// one of these and reads the numeric results back.
        /// </summary>
        private readonly IMeasureModel _model;
        private LightChartViewModel _lightChartViewModel;
        private string _lightStatus;
        private SensorChartViewModel _sensorChartViewModel;
        private bool _showLightStatus;
        /// <summary>
        /// Replaced with a new window on each WriteComment call, so ViewModelOnCommentAdded closes
        /// the dialog that was opened most recently.
        /// </summary>
        private RadWindow _commentWindow = new RadWindow();

        /// <summary>
        /// Invariant culture always writes "." as the decimal separator, so 0.12345 becomes "0.123"
        /// on any locale. A NaN slope becomes the text "NaN", which CanUpdate and CanSave check
        /// for.
        /// </summary>
        public string Slope => Math.Round(_model.Calculation.Slope, 3)
            .ToString(CultureInfo.InvariantCulture);
        
        /// <summary>
        /// Parses the already rounded text, so the number matches what is shown, in the invariant
        /// culture the text is written in.
        /// </summary>
        public double SlopeNumber => double.Parse(Slope, CultureInfo.InvariantCulture);

        /// <summary>
        /// Uses the same rounding and culture as Slope, so NaN shows as "NaN" here too.
        /// </summary>
        public string SteadyState => Math.Round(_model.Calculation.SteadyState, 3)
            .ToString(CultureInfo.InvariantCulture);
        
        /// <summary>
        /// The "NaN" text parses back to double.NaN in the invariant culture, so a missing result
        /// stays NaN instead of throwing.
        /// </summary>
        public double SteadyStateNumber => double.Parse(SteadyState, CultureInfo.InvariantCulture);

        public string R2 => Math.Round(_model.Calculation.RSquare, 3)
            .ToString(CultureInfo.InvariantCulture);

        public string StDev => Math.Round(_model.Calculation.StDev, 3)
            .ToString(CultureInfo.InvariantCulture);

        public string SteadyStateSlope => Math.Round(_model.Calculation.SteadyStateSlope, 3)
            .ToString(CultureInfo.InvariantCulture);

        public string SteadyStateR2 => Math.Round(_model.Calculation.SteadyStateRSquare, 3)
            .ToString(CultureInfo.InvariantCulture);

        public string SteadyStateStDev => Math.Round(_model.Calculation.SteadyStateStDev, 3)
            .ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Returns the same value as Depth. Only this name is re-notified when results change.
        /// </summary>
        public int SlopeMotorDepth => _model.MotorZdepth;

        /// <summary>
        /// Reads and writes the calculation object directly and raises no change notification.
        /// </summary>
        public string Comment
        {
            get => _model.Calculation.Comment;
            set => _model.Calculation.Comment = value;
        }

        /// <summary>
        /// The model stores milliseconds as a float and the view shows seconds to two decimals. A
        /// Start of 1234 shows as 1.23, and entering 1.5 stores 1500.
        /// </summary>
        public double StartInterval
        {
            get => Math.Round(_model.Calculation.Start / 1000d, 2);
            set
            {
                // The bound is stored before Caluclate runs, so the recalculation uses it.
                // CreateLine follows, so the fitted line is rebuilt after the results are updated.
                _model.Calculation.Start = (float) (value * 1000);
                OnPropertyChanged(() => StartInterval);
                _model.Caluclate();
                _model.CreateLine();
            }
        }

        public double EndInterval
        {
            get => Math.Round(_model.Calculation.End / 1000d, 2);
            set
            {
                _model.Calculation.End = (float)(value * 1000);
                OnPropertyChanged(() => EndInterval);
                _model.Caluclate();
                _model.CreateLine();
            }
        }

        /// <summary>
        /// Same conversion as StartInterval, but it rebuilds the steady-state line instead of the
        /// slope line.
        /// </summary>
        public double SteadyStateStart
        {
            get => Math.Round(_model.Calculation.SteadyStateStart / 1000d, 2);
            set
            {
                _model.Calculation.SteadyStateStart = (float)(value * 1000);
                OnPropertyChanged(() => SteadyStateStart);
                _model.Caluclate();
                _model.CreateSteadyStateLine();
            }
        }
        public double SteadyStateEnd
        {
            get => Math.Round(_model.Calculation.SteadyStateEnd / 1000d, 2);
            set
            {
                _model.Calculation.SteadyStateEnd = (float)(value * 1000);
                OnPropertyChanged(() => SteadyStateEnd);
                _model.Caluclate();
                _model.CreateSteadyStateLine();
            }
        }

        /// <summary>
        /// The spacing of one sample: 10 samples gives 0.1. With Samples at 0, double division
        /// gives positive infinity rather than throwing.
        /// </summary>
        public double PointsInterval => 1d / _model.Samples;

        public int Depth => _model.MotorZdepth;
        public bool IsMeasured => _model.IsMeasured;

        /// <summary>
        /// Not read by UpdateCommand, which is built without a CanExecute check.
        /// </summary>
        public bool CanUpdate
        {
            get
            {   
                // Each result is compared with the invariant text of NaN. Any missing result
                // blocks an update; otherwise the model's IsReCalculation flag decides.
                if (Slope.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                    || SteadyState.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                    || StDev.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                    || R2.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                    || SteadyStateSlope.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                    || SteadyStateStDev.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                    || SteadyStateR2.Equals(double.NaN.ToString(CultureInfo.InvariantCulture)))
                {
                    return false;
                }
                return _model.Calculation.IsReCalculation;
            }
        }

        /// <summary>
        ///     Light status chart view model.
        /// </summary>
        public LightChartViewModel LightChartViewModel
        {
            get { return _lightChartViewModel; }
            set
            {
                _lightChartViewModel = value;
                OnPropertyChanged(() => LightChartViewModel);
            }
        }

        /// <summary>
        ///     Sensor chart view model.
        /// </summary>
        public SensorChartViewModel SensorChartViewModel
        {
            get { return _sensorChartViewModel; }
            set
            {
                _sensorChartViewModel = value;
                OnPropertyChanged(() => SensorChartViewModel);
            }
        }

        /// <summary>
        ///     Show light status part.
        /// </summary>
        public bool ShowLightStatus
        {
            // Raises ShowLightStatusInfo with null arguments instead of a property notification.
            // Setting false raises it as well.
            get { return _showLightStatus; }
            set
            {
                _showLightStatus = value;
                ShowLightStatusInfo?.Invoke(this, null);
            }
        }

        /// <summary>
        ///     Light status.
        /// </summary>
        public string LightStatus
        {
            get { return _lightStatus; }
            set
            {
                _lightStatus = value;
                OnPropertyChanged(() => LightStatus);
            }
        }

        /// <summary>
        ///     Whether to show the calibrated data or the raw data.
        /// </summary>
        public bool ShowCalibratedData
        {
            // The model is written before the title is built, because the title reads
            // _model.ShowCalibratedData back. Calibrated data takes its unit from the model's
            // sensor; raw data always uses mV.
            get { return _model.ShowCalibratedData; }
            set
            {
                _model.ShowCalibratedData = value;
                OnPropertyChanged(() => ShowCalibratedData);
                GraphYAxisTitle = _model.ShowCalibratedData
                    ? "Concentration(" + SensorsHelper.GetSensorUnits(_model.Sensor) + ")"
                    : "Concentration(mV)";
            }
        }

        private string _graphYAxisTitle;
        /// <summary>
        ///     YAxis title on the sensor graph.
        /// </summary>
        public string GraphYAxisTitle
        {
            get { return _graphYAxisTitle; }
            set
            {
                _graphYAxisTitle = value;
                OnPropertyChanged(() => GraphYAxisTitle);
            }
        }

        /// <summary>
        ///     Measure command.
        /// </summary>
        public ICommand MeasureCommand { get; set; }

        /// <summary>
        ///     Save command.
        /// </summary>
        public ICommand SaveCommand { get; set; }

        /// <summary>
        ///     Update command.
        /// </summary>
        public ICommand UpdateCommand { get; set; }

        /// <summary>
        ///     Clear command.
        /// </summary>
        public ICommand ClearCommand { get; set; }

        /// <summary>
        ///     Save as new command.
        /// </summary>
        public ICommand SaveAsNewCommand { get; set; }

        /// <summary>
        ///     Export command.
        /// </summary>
        public ICommand ExportCommand { get; set; }
        
        /// <summary>
        ///     Comment command.
        /// </summary>
        public ICommand CommentCommand { get; set; }
        
        /// <summary>
        ///     Measurement name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Each is raised with this as sender and null arguments. The two light events come from
        /// model light events, and ShowMeasureInfo comes from the model's Measuring event.
        /// </summary>
        public event EventHandler ShowLightStatusInfo;
        public event EventHandler HideLightStatusInfo;
        public event EventHandler ShowMeasureInfo;

        /// <summary>
        /// The chart view models are created before the point events are attached, so their
        /// handlers always find them set. The raw-data axis title is the starting value until
        /// ShowCalibratedData is set.
        /// </summary>
        public MeasureViewModel(IMeasureModel model)
        {
            _model = model;
            _model.CalculationResultsChanged += ModelCalculationResultsChanged;
            // Only Measure and Save have CanExecute checks; Measure is disabled while the model is
            // measuring. Every other command can always run.
            MeasureCommand = new RelayCommand(param => Measure(), CanMeasure);
            SaveCommand = new RelayCommand(param => Save(), CanSave);
            ClearCommand = new RelayCommand(param => Clear());
            UpdateCommand = new RelayCommand(param => UpdateCalculations());
            LightChartViewModel = new LightChartViewModel();
            SensorChartViewModel = new SensorChartViewModel();
            SaveAsNewCommand = new RelayCommand(param => SaveAsNew());
            ExportCommand = new RelayCommand(param => Export());
            CommentCommand = new RelayCommand(param => WriteComment());
            _model.TurnLightOff += ModelOnTurnLightOff;
            _model.TurnedLightOff += ModelOnTurnedLightOff;
            _model.LightOffTimeout += ModelOnLightOffTimeout;
            _model.Measuring += ModelOnMeasuring;
            _model.PointsChanged += ModelOnPointsChanged;
            _model.SensorLinePointsChanged += ModelOnSensorLinePointsChanged;
            _model.SteadyStateLinePointsChanged += ModelOnSteadyStateLinePointsChanged;
            GraphYAxisTitle = "Concentration(mV)";
        }

        /// <summary>
        /// The owner is the single active WPF window, or null if none is active. ShowDialog blocks
        /// until the window closes.
        /// </summary>
        private void WriteComment()
        {
            _commentWindow = new RadWindow {Header = "Comment", IsTopmost = true
                , Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)};
            _commentWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _commentWindow.ResizeMode = ResizeMode.NoResize;
            var commentView = new CommentView();
            // The cast throws if the view's DataContext is some other type. If it is null, no
            // handler is attached and a comment never reaches the model.
            var viewModel = (CommentViewModel) commentView.DataContext;
            if (viewModel != null)
            {
                viewModel.CommentAdded += ViewModelOnCommentAdded;
            }
            _commentWindow.Content = commentView;
            _commentWindow.ShowDialog();
        }

        /// <summary>
        /// Stores the comment with the time it carries, then closes the dialog from _commentWindow.
        /// </summary>
        private void ViewModelOnCommentAdded(object sender,Module.Common.Events.CommentAddedEventArgs eventArgs)
        {
            _model.AddComment(eventArgs.Time, eventArgs.Comment);
            _commentWindow.Close();
        }

        public void LoadMeasurement(long slopeCalculationId)
        {
            _model.LoadMeasurement(slopeCalculationId);
        }

        private void UpdateCalculations()
        {
            // Name is copied before UpdateResults so the model holds the name currently typed in
            // the view. SaveAsNew does the same before CloneResults.
            _model.Name = Name;
            _model.UpdateResults();
        }

        private void SaveAsNew()
        {
            _model.Name = Name;
            _model.CloneResults();
        }

        private void ModelOnLightOffTimeout(object sender, EventArgs eventArgs)
        {
            HideLightStatusInfo?.Invoke(this, null);
        }

        private void ModelOnTurnLightOff(object sender, EventArgs eventArgs)
        {
            ShowLightStatusInfo?.Invoke(this, null);
        }

        private void ModelOnTurnedLightOff(object sender, EventArgs eventArgs)
        {
            HideLightStatusInfo?.Invoke(this, null);
        }

        private void ModelOnMeasuring(object sender, EventArgs eventArgs)
        {
            ShowMeasureInfo?.Invoke(this, null);
        }

        /// <summary>
        /// Clears the light data, sensor data and fitted line, then refills the light and sensor
        /// data from the model's points. The line stays empty until SensorLinePointsChanged
        /// supplies it; steady-state data is left as is.
        /// </summary>
        private void ModelOnPointsChanged(object sender, EventArgs eventArgs)
        {
            LightChartViewModel.Data.Clear();
            SensorChartViewModel.Data.Clear();
            SensorChartViewModel.LineData.Clear();
            foreach (var data in _model.SensorSignalPoints)
            {
                // Assigning a property through the foreach variable compiles only for a reference
                // type, so this rounding to four decimals changes the model's own point objects.
                data.LightSignal = (float) Math.Round(data.LightSignal, 4);
                data.SensorSignal = (float) Math.Round(data.SensorSignal, 4);
                LightChartViewModel.AddDataPoint(data);
                SensorChartViewModel.AddDataPoint(data);
            }
        }

        /// <summary>
        /// Replaces the whole line collection, so older line points never remain.
        /// </summary>
        private void ModelOnSensorLinePointsChanged(object sender, EventArgs eventArgs)
        {
            SensorChartViewModel.LineData.Clear();
            foreach (var point in _model.LinePoints)
            {
                SensorChartViewModel.LineData.Add(point);
            }
        }

        private void ModelOnSteadyStateLinePointsChanged(object sender, EventArgs eventArgs)
        {
            SensorChartViewModel.SteadyStateData.Clear();
            foreach (var point in _model.SteadyStatePoints)
            {
                SensorChartViewModel.SteadyStateData.Add(point);
            }
        }

        /// <summary>
        /// CanUpdate, Depth and Comment are not in this list, so bindings to them do not refresh
        /// when results change.
        /// </summary>
        private void ModelCalculationResultsChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(() => Slope);
            OnPropertyChanged(() => SteadyState);
            OnPropertyChanged(() => R2);
            OnPropertyChanged(() => StDev);
            OnPropertyChanged(() => StartInterval);
            OnPropertyChanged(() => EndInterval);
            OnPropertyChanged(() => IsMeasured);
            OnPropertyChanged(() => SteadyStateStart);
            OnPropertyChanged(() => SteadyStateEnd);
            OnPropertyChanged(() => SteadyStateSlope);
            OnPropertyChanged(() => SteadyStateStDev);
            OnPropertyChanged(() => SteadyStateR2);
            OnPropertyChanged(() => PointsInterval);
            OnPropertyChanged(() => SlopeMotorDepth);
        }

        private void Measure()
        {
            _model.Measure();
        }

        private bool CanMeasure(object obj)
        {
            if (_model.IsMeasuring)
            {
                return false;
            }
            return true;
        }

        private void Save()
        {
            _model.SaveResults();  
        }

        /// <summary>
        /// Uses the same seven NaN checks as CanUpdate plus IsMeasured. A new result field needs
        /// adding to both checks.
        /// </summary>
        private bool CanSave(object obj)
        {
            if (!_model.IsMeasured
                || Slope.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                || SteadyState.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                || StDev.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                || R2.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                || SteadyStateSlope.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                || SteadyStateStDev.Equals(double.NaN.ToString(CultureInfo.InvariantCulture))
                || SteadyStateR2.Equals(double.NaN.ToString(CultureInfo.InvariantCulture)))
            {
                return false;
            }
            return true;
        }

        private void Clear()
        {
            _model.Clear();
        }

        private void Export()
        {
            _model.Export();
        }
    }
}
