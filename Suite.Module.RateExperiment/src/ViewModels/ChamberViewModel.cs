/*
 * Drives one chamber's view in a rate experiment, passing most bindable state through to an
 * IChamberModel and its ChartViewModel. In Started mode a two-second DispatcherTimer pulls the
 * newest sensor points into the chart while the chamber is measuring and not paused, and runs
 * automatic slope calculation. In Loaded mode the chart is instead cleared and rebuilt from stored
 * points. MeasureCommand toggles logging: starting wakes the FireSting and BriteZa optode devices
 * on a background thread, may first ask to confirm a repeated measurement, and then starts the
 * model and the timer. Stopping puts those devices back to sleep. Sampling-frequency and
 * calibration changes arrive through the app messenger, and closing the experiment unhooks the
 * model, stops the timer and drops the chart.
 */
using Suite.Utilities.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SciChart.Charting.Model.DataSeries;
using Suite.Device.Enums;
using Suite.Device.Firesting;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Common.Events;
using Suite.Module.Common.ViewModels;
using Suite.Module.Common.Views;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.RateExperiment.Events;
using Suite.Module.RateExperiment.Models;
using Suite.Utilities;
using Telerik.Windows.Controls;
using ISensor = Suite.Device.Interfaces.ISensor;


namespace Suite.Module.RateExperiment.ViewModels
{
    public class ChamberViewModel : Infrastructure.ViewModels.ViewModelBase
    {

        private      double                                             frequencyBefore;
        private      bool                                               loggerWasAwake;
        /// <summary>
        /// Used only in the alert text shown when the frequency is set below 1 while a FireSting
        /// device is present.
        /// </summary>
        private const int                                               MAX_OPTODE_SAMPLE_INTERVAL = 1;
 
        private readonly IAppInfrastructure              _appInfrastructure;
        public readonly  IChamberModel                       Model;
        private          string                              _chartTitleY;
        private          bool                                _showCalibratedData;
        /// <summary>
        /// Created only in Started mode and stays null otherwise. It ticks every two seconds and is
        /// started and stopped by Measure and by chart pause or resume.
        /// </summary>
        private readonly DispatcherTimer                     _updateUiTimer;
        private          bool                                _isManualCalculate;
        private          bool                                _isMeasurementADayLong;
        private readonly RateExperimentConfiguration         _configuration;
        private          bool                                _isExportSeperate;
        /// <summary>
        /// Replaced by a new window on every WriteComment call and kept here so
        /// ViewModelOnCommentAdded can close the dialog that is currently open.
        /// </summary>
        private          RadWindow                           _commentWindow = new RadWindow();
        private          bool                                _canExport;
        /// <summary>
        /// True until the first successful path through the start branch of Measure, so _startTime
        /// is set only once.
        /// </summary>
        private          bool                                _isFirstTimeStart;
        /// <summary>
        /// Time of the first start, kept across later stop and restart cycles. It stays
        /// DateTime.MinValue until then, and it is the reference used by UpdateManualDateEditing
        /// and the chart min/max recalculation.
        /// </summary>
        private          DateTime                            _startTime;

      

        public bool IsExportSeperate
        {
            get => _isExportSeperate;
            set
            {
                _isExportSeperate = value;
                // Kept in step with the model so export uses the same setting.
                Model.IsExportSeperate = value;
                OnPropertyChanged(() => IsExportSeperate);
            }
        }

        public object Context => _appInfrastructure.AppContext;

        public ChartViewModel Chart
        {
            get => Model.Chart;
            set =>Model.Chart = value;
        }

        public bool ZoomYOnly
        {
            get => Chart.ZoomYOnly;
            set
            {
                Chart.ZoomYOnly = value;
                OnPropertyChanged(() => ZoomYOnly);
            }
        }

        public string ChartTitleY
        {
            get => _chartTitleY;
            set
            {
                _chartTitleY = value;
                OnPropertyChanged(() => ChartTitleY);
            }
        }

        public bool IsMeasuring => Model.IsMeasuring;

        public bool CanExport
        {
            get => _canExport;
            set
            {
                _canExport = value; 
                OnPropertyChanged(()=>CanExport);
            }
        }

        /// <summary>
        /// The value is stored on the model and then broadcast through the messenger, so every
        /// registered chamber view model, this one included, handles it in
        /// OnRequestSamplingFrquencyChange.
        /// </summary>
        public double Frequency
        {
            get => Model.Frequency;
            set
            {
                Model.Frequency = value;
                _appInfrastructure.Messenger.Send<MsgChangeSamplingFrequency>(new MsgChangeSamplingFrequency(value));
                // For a value below 1, one alert is shown for each FireSting experiment device
                // found; the value is still applied.
                if (value < 1)
                {
                    foreach (AppDaqDevice daq in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                    {
                        if (daq.Device.DeviceType == DeviceType.FireSting)
                        {
                            RadWindow.Alert("An Optode sensor is connected. \nBe aware that the sample interval for an Optode sensor cant be lower than " + MAX_OPTODE_SAMPLE_INTERVAL.ToString() );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the broadcast frequency to each device whose exact runtime type is
        /// FirestingDeviceV2; subclasses are skipped because GetType is compared, not tested with
        /// is.
        /// </summary>
        private void OnRequestSamplingFrquencyChange(MsgChangeSamplingFrequency message)
        {
            foreach (AppDaqDevice daq in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (daq.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    (daq.Device as FirestingDeviceV2).ChangeSampling(message.Frequency);
                }
            }
        }

        /// <summary>
        /// Sampling may not change in Loaded mode or while logging. Measure raises a change
        /// notification for this after every toggle.
        /// </summary>
        public bool CanChangeSampling
        {
            get
            {
                if (_appInfrastructure.AppMode == AppMode.Loaded )
                    return false;
                return !Model.IsMeasuring;
            }
        }

        public ICommand MeasureCommand { get; set; }
        public ChamberSettings Chamber
        {
            get => Model.Chamber;
            set => Model.Chamber = value;
        }
        public decimal ChamberNumber
        {
            get => Model.ChamberNumber;
            set => Model.ChamberNumber = value;
        }
        public string ChamberName
        {
            get => Model.ChamberName;
            set => Model.ChamberName = value;
        }

        public Calculation Calculation => Model.Calculation;

        /// <summary>
        /// Builds the slope unit by appending "/h" to the sensor's unit; for example a unit of "%"
        /// yields "%/h".
        /// </summary>
        public string SlopeSensorUnit => $"{SensorsHelper.GetSensorUnits(Model.Sensor)}/h";

        public bool UseActualMeasurement
        {
            get => Model.UseActualMeasurement;
            set
            {
                Model.UseActualMeasurement = value;
                OnPropertyChanged(()=>UseActualMeasurement);
            }
        }

        public IList<MeasurementData> Measurements => Model.Measurements;

        /// <summary>
        /// Every set is passed to the model's ShowCalibratedData; no property change is raised
        /// here.
        /// </summary>
        public bool ShowCalibratedData
        {
            get => _showCalibratedData;
            set
            {
                _showCalibratedData = value;
                Model.ShowCalibratedData(_showCalibratedData);
            }
        }
        public bool IsPaused
        {
            get => Chart.IsPaused;
            set
            {
                Chart.IsPaused = value;
                OnPropertyChanged(()=>IsPaused);
            }
        }
        /// <summary>
        /// The chart's IsAutoCalculate receives the same value as this flag. Setting it also
        /// re-evaluates IsMeasurementADayLong through UpdateManualDateEditing.
        /// </summary>
        public bool IsManualCalculate
        {
            get=> _isManualCalculate;
            set
            {
                Chart.IsAutoCalculate = value;
                _isManualCalculate = value;
                OnPropertyChanged(()=>IsManualCalculate);
                UpdateManualDateEditing();

                // Turning manual mode off recalculates right away in automatic mode, so the shown
                // result matches the new setting.
                if (!value)
                {
                    // sometimes we click on "Manual calculations" and we want to show it on beeing automatic, so set it to automatic.
                    Calculate(false);
                }
            }
        }

        public bool IsMeasurementADayLong
        {
            get => _isMeasurementADayLong;
            set
            {
                _isMeasurementADayLong = value;
                OnPropertyChanged(()=>IsMeasurementADayLong);
            }
        }


        public ICommand CalculateCommand { get; set; }

        public ICommand CommentCommand { get; set; }

        public double ChamberVolume => Model.ChamberVolume;
        public event EventHandler ChamberMeasured;

        /// <summary>
        /// The order matters: Model must be assigned before ShowCalibratedData and
        /// UseActualMeasurement, because both setters write through to it.
        /// </summary>
        public ChamberViewModel(IAppInfrastructure appInfrastructure, IChamberModel model)
        {
           
            _appInfrastructure = appInfrastructure;
            Model = model;
            _configuration = (RateExperimentConfiguration)_appInfrastructure.ExperimentConfiguration;
            ShowCalibratedData = true;
            UseActualMeasurement = true;

            // Chart export requests are handled by the model in every app mode.
            Chart.ExportDataChanged += (e, l) => Model.Export();

            // Live point updates, the ChamberMeasured relay, pause handling and the refresh timer
            // are wired only in Started mode. Export stays disabled there until a measurement
            // stops.
            if (_appInfrastructure.AppMode == AppMode.Started)
            {
                Chart.UpdatePointsChanged += (e, l) => 
                    UpdateChartData();

                Model.ChamberMeasured += ModelOnChamberMeasured;
                
                OnPropertyChanged(()=>IsMeasuring);
                Chart.PauseResumeDataChanged += OnPauseResumeDataChanged;
                _updateUiTimer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(2)};
                _updateUiTimer.Tick += OnUpdateUiTimer;
                CanExport = false;
            }
            else
            {
                // Any mode other than Started can export immediately.
                CanExport = true;
            }
            Model.CalculationChanged+= (e, l)   => 
                UpdateCalculations();
            MeasureCommand = new RelayCommand(param => Measure(), CanMeasure);
            CalculateCommand = new RelayCommand(param => Calculate(), CanCalculate);
            CommentCommand = new RelayCommand(param => WriteComment());
            _appInfrastructure.CloseExperiment += AppInfrastructureOnCloseExperiment;
            OnPropertyChanged(()=>IsMeasuring);
            _isFirstTimeStart = true;
            // Loaded experiments start with day-long editing on; otherwise it is driven later by
            // UpdateManualDateEditing.
            IsMeasurementADayLong = _appInfrastructure.AppMode == AppMode.Loaded;
            OnPropertyChanged(()=>SlopeSensorUnit);
            _appInfrastructure.Messenger.Register<MsgCalibrationChanged>(this, CalibrationChanged);
            _appInfrastructure.Messenger.Register<MsgChangeSamplingFrequency>(this, OnRequestSamplingFrquencyChange);
        }

        

        /// <summary>
        /// Runs only when a chart exists and the model holds measurements. It clears and redraws
        /// all points, refreshes the model, rescales both axes and raises ChamberMeasured with null
        /// event args.
        /// </summary>
        private void CalibrationChanged(MsgCalibrationChanged message)
        {
            if (Chart != null && Model.Measurements.Any())
            {
                UpdateRecalibratedChartData();
                Model.Refresh();
                Model.Chart.ScrollXScale();
                Model.Chart.RecalYScrollY();
                ChamberMeasured?.Invoke(this, null);
            }
        }
        

        /// <summary>
        /// Reverses the constructor's Started-mode subscriptions and stops the timer if it exists.
        /// Setting Chart to null also nulls Model.Chart, which the null checks in the other
        /// handlers rely on afterwards.
        /// </summary>
        private void AppInfrastructureOnCloseExperiment(object sender, EventArgs eventArgs)
        {
            Chart.PauseResumeDataChanged -= OnPauseResumeDataChanged;
            Model.ChamberMeasured -= ModelOnChamberMeasured;
            _appInfrastructure.CloseExperiment -= AppInfrastructureOnCloseExperiment;
            if (_updateUiTimer != null)
            {
                _updateUiTimer.Tick -= OnUpdateUiTimer;
                _updateUiTimer.Stop();
            }
            Model.Disconnect();
            Chart = null;
        }

        /// <summary>
        /// Opens a modal comment dialog. ShowDialog blocks until the window closes, either by the
        /// user or by ViewModelOnCommentAdded once a comment is submitted.
        /// </summary>
        private void WriteComment()
        {
            _commentWindow = new RadWindow()
            {
                Header       = "Comment", IsTopmost = true,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            CommentView commentView = new CommentView();
            CommentViewModel viewModel = (CommentViewModel) commentView.DataContext;
            if (viewModel != null)
            {
                viewModel.CommentAdded += ViewModelOnCommentAdded;
            }
            _commentWindow.Content = commentView;
            _commentWindow.ShowDialog();
        }

        /// <summary>
        /// Stores the comment on the model with the time carried in the event, then closes the
        /// dialog opened by WriteComment.
        /// </summary>
        private void ViewModelOnCommentAdded(object sender, CommentAddedEventArgs eventArgs)
        {
            Model.AddComment(eventArgs.Time, eventArgs.Comment);
            _commentWindow.Close();
        }

        /// <summary>
        /// In Loaded mode measuring is disabled; every other mode allows it.
        /// </summary>
        private bool CanMeasure(object obj)
        {
            if (_appInfrastructure.AppMode == AppMode.Loaded )
            {
                // if the user wants to changes calibration of one chamber, he does not need to measure actual
                return false;
            }
            return true;

        }
        /// <summary>
        /// Calculation on demand is available only in manual mode, so CanCalculate simply mirrors
        /// IsManualCalculate.
        /// </summary>
        private bool CanCalculate(object obj)
        {
            if (IsManualCalculate)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pausing stops the refresh timer and resuming starts it. This handler is only subscribed
        /// in Started mode, where the timer exists.
        /// </summary>
        private void OnPauseResumeDataChanged(object sender, EventArgs eventArgs)
        {
            if (Chart != null)
            {
                if (Chart.IsPaused)
                {
                    _updateUiTimer.Stop();
                }
                else
                {
                    _updateUiTimer.Start();
                }
                OnPropertyChanged(() => SlopeSensorUnit);
            }
        }


        /// <summary>
        /// Once the first start is more than a minute old, day-long editing follows manual mode.
        /// For example, with a start at 10:00:00 and a current time of 10:01:30, the cutoff is
        /// 10:00:30, so the flag is copied. At 10:00:30 the cutoff is 09:59:30 and nothing changes.
        /// Before any start, _startTime is MinValue, so the flag is always copied.
        /// </summary>
        private void UpdateManualDateEditing()
        {
            var  dummy = SteadyClock.Now.AddMinutes(-1);
            if (_startTime < dummy)
            {
                IsMeasurementADayLong = IsManualCalculate;
            }
        }


        /// <summary>
        /// Timer tick: it does nothing while paused or not logging. Otherwise it appends new points
        /// and, in automatic mode only, recalculates with the flag false.
        /// </summary>
        private void OnUpdateUiTimer(object sender, EventArgs e)
        {
            if (Chart.IsPaused || !Model.IsMeasuring)
                return;
            UpdateManualDateEditing();
            UpdateChartData();
            if (!IsManualCalculate)
            {
                Model.Calculate(IsManualCalculate);
            }


        }

        /// <summary>
        /// Live modes append only the latest sensor data. Loaded mode replaces the chart with all
        /// stored points, which is why doRefresh is passed as true there.
        /// </summary>
        private void UpdateChartData()
        {
            // if not in the experiment evaluation mode
            if (_appInfrastructure.AppMode != AppMode.Loaded)
            {
                DoUpdateChartData(Model.GetLastSensorsData());
            }
            else
            {
                DoUpdateChartData(Model.GetLoadedPoints(), true);
            }
        }

        /// <summary>
        /// Every call, including appends, forces a min/max recalculation and a Y rescale. When a
        /// slope line exists it also refreshes the calculation bindings and reruns the calculation
        /// with the flag false, whatever the manual setting.
        /// </summary>
        private void DoUpdateChartData(IList<ChartObject> chartItems,  bool doRefresh = false)
        {
            if (Chart != null)
            {
                if (doRefresh)
                {
                    Chart.Clear();
                }
                Chart.AddPoints(chartItems);
                // as new points will arrive, the min max should be updated as well.
                Chart.Data.NeedMinMaxRecalculation = true;
                Chart.Data.RecalculateMinMax(_startTime, _startTime, true);
                Chart.RecalYScrollY();
                if (Chart.SlopeLine != null)
                {
                    UpdateCalculations();
                    Calculate(false);
                }
            }
        }

        private void UpdateRecalibratedChartData()
        {
            DoUpdateChartData(Model.GetLoadedPoints(), true);
        }

        /// <summary>
        /// Raises notifications only; the values themselves live on the model.
        /// </summary>
        private void UpdateCalculations()
        {
           
            OnPropertyChanged(() => Calculation);
            OnPropertyChanged(() => Chart);
        }


        /// <summary>
        /// Defaults to manual, which is the CalculateCommand path. After the model calculates, the
        /// slope line's series, if there is one, is copied into the chart's calculation points.
        /// </summary>
        private void Calculate(bool isManualCalculate = true)
        {
            Model.Calculate(isManualCalculate);
            if (Chart.SlopeLine != null)
            {
                IXyDataSeries<DateTime, double> points = Chart.SlopeLine.ChartData;
                Chart.AddCalculationPoints(points);
            }
        }

        public void CreateChamber()
        {
            Model.CreateItem();
        }

        /// <summary>
        /// Toggles logging based on Model.IsMeasuring. The stop branch sleeps the devices before
        /// the model stops logging and allows export again.
        /// </summary>
        private void Measure()
        {
            if (Model.IsMeasuring)
            {
                SleepLogger();
                Chart.IsPauseEnabled = false;
                CanExport            = true;
                Model.StopLogging();
                _updateUiTimer.Stop();
                Chart.IsSensorVisible = false;
            }
            else
            {
                // Only the first start records _startTime, so restarting a chamber keeps its
                // original reference time.
                if (_isFirstTimeStart)
                {
                    _startTime = SteadyClock.Now;
                    _isFirstTimeStart = false;
                }
                //if any of the daq sensors are asleep wakeup 
                
                Chart.IsPauseEnabled = true;
                // The chart is enabled before the calibration check, so it happens even when the
                // start is then refused.
                Chart.EnableChart();
                if (!Model.IsCalibrated)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Header = "Sensor calibration", Content = "Sensor is not calibrated.",
                        Owner  = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                    });
                }
                else
                {
                    if (Model.CanMeasure)
                    {
                        // Asks for confirmation only when this chamber was the last one measured,
                        // its last measurement used the currently selected sensor, and the
                        // experiment has more than one chamber or more than one sensor. For
                        // example, with two chambers, if chamber 1 was last measured with sensor A
                        // and is started again with A, the prompt appears. With a single chamber
                        // and a single sensor it never does.
                        if ((Model.Measurements != null            &&
                             Model.Measurements.Count > 0          &&
                             _configuration.LastChamberMeasured == Chamber.Number &&
                             Model.Measurements[Model.Measurements.Count - 1].Sensor == _configuration.SelectedSensor) &&
                            (Model.ChamberList.Count > 1 || _appInfrastructure.DeviceManager.ExperimentSensors.Count()>1)
                        )
                        {
                            // A nested dispatcher frame waits until the confirm dialog is closed; the Closed
                            // callback sets result only when the dialog returned true, so cancel,
                            // closing the window or a null result all leave it false and abort the
                            // start.
                            bool? result = false;
                            var confirmFrame = new DispatcherFrame();

                            RadWindow.Confirm(new DialogParameters()
                            { 
                                Header = Chamber.Number.ToString() + ", sensor: " +
                                         _configuration.SelectedSensor.Name,
                                Content="Do you want to repeat the measurement in Chamber " +
                                        Chamber.Number +
                                        " with the same sensor ?",
                                Owner  = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                                Closed = (object sender, WindowClosedEventArgs args) =>
                                {
                                    if (args.DialogResult.HasValue)
                                    {
                                        if (args.DialogResult.Value)
                                        {
                                            result = true;
                                        }
                                    }
                                    confirmFrame.Continue = false;
                                }
                            });
                            // Blocks here while still pumping UI messages, until the Closed
                            // callback ends the frame.
                            Dispatcher.PushFrame(confirmFrame);

                            if (result == false)
                                return;

                        }
                        
                        // The wakeup runs on a background thread, while the UI thread waits three
                        // seconds before the model starts logging. Meanwhile the UI does not
                        // process input.
                        new Thread(() =>
                        {
                            Thread.CurrentThread.IsBackground = true;
                            WakeupLogger();
                        }).Start();
                        // it will take a few seconds for firesense to wakup
                        Thread.Sleep(3000);

                        Model.StartLogging();
                        _updateUiTimer.Start();
                        Chart.IsSensorVisible = true;
                        if (Chart.SlopeLine != null)
                            Chart.SlopeLine.IsVisible = Chart.SlopeLine.IsVisible;
                        CanExport = false;

                        // The calculation window bounds are copied from the model after logging
                        // starts.
                        Chart.CalculationStart = Model.CalculateStart;
                        Chart.CalculationEnd = Model.CalculateEnd;


                    }
                    else if (_configuration != null)
                    {
                        // The sensor is busy: the chamber it is measuring is looked up in
                        // SensorsMeasuring, keyed by the selected sensor, to name it in the alert.
                        decimal chamberNumber= _configuration.SensorsMeasuring[_configuration.SelectedSensor];
                        RadWindow.Alert(new DialogParameters()
                        {
                            Header = "Sensor is busy",
                            Content = _configuration.SelectedSensor.Name + " is already measuring another Chamber " +
                                      chamberNumber,
                            Owner   = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),

                        });
                    }
                }
            }
            // These notifications run after both branches and after the alerts, but they are
            // skipped when the repeat confirmation is declined, because that path returns early.
            OnPropertyChanged(()=>IsMeasuring);
            OnPropertyChanged(()=>CanChangeSampling);
            OnPropertyChanged(()=>Chart.Data.SensorUnit);
            OnPropertyChanged(()=>SlopeSensorUnit);
        }



        /// <summary>
        /// Only exact FirestingDeviceV2 and BriteZaMmm types are handled; subclasses are skipped. On
        /// a BriteZaMmm only the first optical sensor is put to sleep.
        /// </summary>
        public void SleepLogger()
        {
            foreach (AppDaqDevice daq in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {

                // FireSting devices are sent SleepRate; this check is independent of the BriteZa
                // check below, so each device is tested against both types.
                if (daq.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    (daq.Device as FirestingDeviceV2).SleepRate();
                }
                if (daq.Device.GetType() == typeof(BriteZaMmm))
                {

                    // The Any check guards First, so First always finds an optode sensor on this
                    // device.
                    if ((daq.Device as BriteZaMmm).Sensors
                        .Any(s => (s as SwBriteZaMmmSensor).BriteZaCommonSensorType ==
                                  BriteZaCommonSettingSensorType.optode))
                    {
                        ((daq.Device as BriteZaMmm).Sensors.First(s => (s as SwBriteZaMmmSensor).BriteZaCommonSensorType ==
                                                         BriteZaCommonSettingSensorType.optode) as SwBriteZaMmmSensor)?.Sleep();
                    }

                }
            }
        }

        /// <summary>
        /// The optical BriteZa sensor gets the current frequency before wakeup, and only if it is in
        /// sleep mode.
        /// </summary>
        public void WakeupLogger()
        {
            // Runs on a background thread started by Measure. Frequency is read from the model, so
            // FireSting devices wake with the current sampling value.
            foreach (AppDaqDevice daq in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (daq.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    (daq.Device as FirestingDeviceV2).Wakeup(Frequency);
                }

                if (daq.Device.GetType() == typeof(BriteZaMmm))
                {
                    // As in SleepLogger, only the first optode sensor of the device is handled. A
                    // sensor that is already awake is left untouched.
                    if ((daq.Device as BriteZaMmm).Sensors
                        .Any(s => (s as SwBriteZaMmmSensor).BriteZaCommonSensorType ==
                                  BriteZaCommonSettingSensorType.optode))
                    {
                        var sensor = (daq.Device as BriteZaMmm).Sensors.FirstOrDefault(s => (s as SwBriteZaMmmSensor).BriteZaCommonSensorType ==
                                                         BriteZaCommonSettingSensorType.optode);
                        if ((sensor as SwBriteZaMmmSensor).InSleepMode)
                        {
                            (sensor as SwBriteZaMmmSensor).ChangeSampling(Frequency);
                            (sensor as SwBriteZaMmmSensor).Wakeup(1);
                        }
                    }
                    
               }
            }
        }

       
        /// <summary>
        /// Passes the model's event on with this view model as sender and null event args, so
        /// listeners cannot read the original ChamberMeasuredEventArgs.
        /// </summary>
        private void ModelOnChamberMeasured(object sender, ChamberMeasuredEventArgs eventArgs)
        {
            ChamberMeasured?.Invoke(this, null);

        }
        
        /// <summary>
        /// Loads stored data into the model, then builds the chart from it. Each call adds one more
        /// handler that rescales both axes whenever points update, then redraws the points,
        /// refreshes the bindings, runs an automatic calculation and recomputes min/max around
        /// _startTime.
        /// </summary>
        public void Load()
        {
            Model.Load();
            if (Chart != null)
            {
                Chart.UpdatePointsChanged += (e, l) =>
                {
                    Chart.ScrollXScale();
                    Chart.ScrollYScale();
                };
                UpdateChartData();
                UpdateCalculations();
                Calculate(false);
                Chart.Data.RecalculateMinMax(_startTime, _startTime, true);
            }
        }
    }
}
