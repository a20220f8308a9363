using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.ViewModel;
using Suite.Module.Common.Events;
using Suite.Module.Common.ViewModels;
using Suite.Module.Common.Views;
using Suite.Module.DataLogger.Models;
using Suite.Module.DataLogger.Services;
using Suite.ServiceAgent;
using Suite.Utilities.Progressdialog;
using Telerik.Windows.Controls;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using System.Windows.Input;

namespace Suite.Module.DataLogger.ViewModels
{
    public class DataLoggerViewModel : Suite.Infrastructure.ViewModels.ViewModelBase
    {
        private long _loggerId;
        private string _loggerExperimentName;
        private DateTime _startTime;

        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IDataLoggerModel _model;
        private readonly Dispatcher _mainDispatcher;
        private readonly DispatcherTimer _updateUiTimer;
        private ChartViewModel _chartData;

        private RadWindow _commentWindow = new RadWindow();

        private const int MAX_OPTODE_SAMPLE_INTERVAL = 1;
        private const long MAX_LOADED_POINTS = 8000000;


        public double Frequency
        {
            get { return _model.Frequency; }
            set
            {
                _model.Frequency = value;
                if (value < 1)
                {
                    foreach (AppDaqDevice device in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                    {
                        if (device.Device.DeviceType == DeviceType.FireSting)
                        {
                            RadWindow.Alert("An Optode sensor is connected. \nBe aware that the sample interval for an Optode sensor cant be lower than 1.");
                        }
                    }

                }
            }
        }

        public bool IsRecording
        {
            get { return _model.IsRecording; }
        }
        public bool IsNewRecorder
        {
            get { return _model.IsNewRecorder; }
        }
        protected bool RecalculateY { get; set; }

        public bool CanChangeSampling
        {
            get { return _model.IsNewRecorder || !_model.IsRecording; }
        }


        public ChartViewModel ChartData
        {
            get { return _chartData; }
            private set
            {
                _chartData = value;
                OnPropertyChanged(() => ChartData);
            }
        }

        public ICommand StartPauseLoggingCommand { get; set; }
        public ICommand StopLoggingCommand { get; set; }
        public ICommand CommentCommand { get; set; }

        public DataLoggerViewModel(IAppInfrastructure appInfrastructure, IDataLoggerModel model)
        {
            _appInfrastructure = appInfrastructure;
            _appInfrastructure.CloseExperiment += AppInfrastructureOnCloseExperiment;

            _model = model;
            _model.CreateSeriesChanged += ModelOnCreateSeriesChanged;

            ChartData = new ChartViewModel(_appInfrastructure);
            ChartData.Closed += (sender, args) => Close();
            ChartData.ExportDataChanged += (a, d) =>
            {
                _model.Export();
                GC.Collect();
            };
            ChartData.DataChanged +=
                (a, d) => LoadData(_loggerId, _loggerExperimentName, _startTime);
            ChartData.BinaryIntervalChanged += ChartDataOnBinaryIntervalChanged;


            ChartData.CanExport = _model.CanExport;
            RecalculateY = true;


            _mainDispatcher = Dispatcher.CurrentDispatcher;
            CommentCommand = new RelayCommand((param) => WriteComment());
            if (_appInfrastructure.AppMode == AppMode.Started)
            {
                _model.StatusChanged += ModelOnStatusChanged;
                StartPauseLoggingCommand = new RelayCommand((param) => PauseReturn());
                StopLoggingCommand = new RelayCommand((param) => Stop());
                ChartData.PauseResumeDataChanged += OnPauseResumeDataChanged;
                ChartData.ZoomedInChanged += (a, d) => RecalculateY = false;

                _updateUiTimer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(2)};
                _updateUiTimer.Tick += OnUpdateUiTimer;
                
            }


            ChartData.SetBinaryDataAmount(_model.GetBinaryDataAmount());
        }

        private void ChartDataOnBinaryIntervalChanged(object sender, EventArgs eventArgs)
        {
            var data = eventArgs as ChartViewModel.BinaryChangeEventArgs;
            LoadData(_loggerId, _loggerExperimentName, data.StartTime);
        }

        #region UI functionality

        private void WriteComment()
        {
            _commentWindow = new RadWindow
            {
                Header = "Comment",
                IsTopmost = true,
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            var view = new CommentView();
            var viewModel = (CommentViewModel)view.DataContext;
            if (viewModel != null) viewModel.CommentAdded += ViewModelOnCommentAdded;

            _commentWindow.Content = view;
            _commentWindow.ShowDialog();
        }
        private void ViewModelOnCommentAdded(object sender, CommentAddedEventArgs eventArgs)
        {
            _model.AddComment(eventArgs.Time, eventArgs.Comment);
            _commentWindow.Close();
        }

        #endregion


        #region Event handlers
        private void Close()
        {
            if (ChartData != null)
            {
                _appInfrastructure.CloseExperiment -= AppInfrastructureOnCloseExperiment;
                ChartData.PauseResumeDataChanged -= OnPauseResumeDataChanged;
                
                _model.CreateSeriesChanged -= ModelOnCreateSeriesChanged;
                _model.StatusChanged -= ModelOnStatusChanged;
                _updateUiTimer?.Stop();
                _model.Disconnect();
                ChartData = null;
            }
        }

        private void AppInfrastructureOnCloseExperiment(object sender, EventArgs eventArgs)
        {
            Close();
        }




        private void ModelOnCreateSeriesChanged(object sender, EventArgs eventArgs)
        {
            IList<SensorDataCapacity> neededCapacity = _model.Sensors.Select(sensor => new SensorDataCapacity
                {
                    Sensor = sensor,
                    Capacity = MAX_LOADED_POINTS / _model.Sensors.Count()
                })
                .ToList();

            ChartData.CreateSeries(neededCapacity);
        }

        private void ModelOnStatusChanged(object sender, EventArgs eventArgs)
        {
            OnPropertyChanged(() => Frequency);
            OnPropertyChanged(() => IsRecording);
            OnPropertyChanged(() => IsNewRecorder);
            ChartData.CanExport = _model.CanExport;
        }


        private void PauseReturn()
        {
            if (IsRecording)
            {
                // -> Pause
                ChartData.IsPauseEnabled = false;
                _model.Pause();
                _updateUiTimer.Stop();
            }
            else
            {
                // -> Start
                if (IsNewRecorder)
                {
                    ChartData.ResetChart();
                }
                ChartData.IsPauseEnabled = true;
                _model.Start();
                _updateUiTimer.Start();
            }
            OnPropertyChanged(() => CanChangeSampling);
        }

        private void Stop()
        {
            // -> Stop
            _model.Stop();
            _updateUiTimer.Stop();
            ChartData.IsPauseEnabled = true;

            OnPropertyChanged(() => CanChangeSampling);
        }

        private void OnPauseResumeDataChanged(object sender, EventArgs eventArgs)
        {
            RecalculateY = true;
            if (ChartData == null) return;
            if (ChartData.IsPaused)
                _updateUiTimer.Stop();
            else
                _updateUiTimer.Start();
        }

        private void OnUpdateUiTimer(object sender, EventArgs e)
        {
            if (ChartData.IsPaused) return;
            if (!IsRecording) return;
            ChartData.EnableChart();

            UpdateChartData();
        }


        private void UpdateChartData()
        {
            try
            {
                if (_appInfrastructure.AppMode != AppMode.Loaded)
                {
                    IList<ChartObject> points = _model.GetLastSensorsData();
                if (ChartData?.Data == null) return;
                ChartData.AddPoints(points, false);
                ChartData.ShowPoints(true, RecalculateY);
                }
                else
                {
                    ChartData?.ScrollXScale();
                    ChartData?.RecalYScrollY();
                }
            }
            catch (Exception ex)
            {
                Log.Warn("DataLoggerViewModel, UpdateChartData() - ", ex);
            }
        }
        #endregion


        #region Measure model

        public void LoadData(long loggerId, string loggerExperimentName, DateTime startTime)
        {
            _loggerId = loggerId;
            _loggerExperimentName = loggerExperimentName;
            _startTime = startTime;
            
            long totalDataPointsToLoad;

            _model.LoggerExperimentName = loggerExperimentName;

            IList<Sensor> sensorList = _model.GetLoggerSensors(loggerId);

            IList<ISensor> sensors = sensorList.SelectMany(sensor => _appInfrastructure.DeviceManager.ExperimentSensors, (sensor, sensor1) => new { sensor, sensor1 })
                .Where(a => a.sensor.Id == a.sensor1.Id)
                .Select(a => a.sensor1)
                .ToList();

            List<SensorDataCapacity> sensorCountList = new List<SensorDataCapacity>();

            ChartData.ResetTimeAxis(startTime);

            ProgressDialog.Execute(Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive), "Loading experiment", bw =>
            {
                ProgressDialog.Report(bw, "Calculating datapoints...");

                SessionMetrics optimizedOptions = _model.MeasureSession(loggerId);
                long windowLength = -1;

                if (optimizedOptions.Length > MAX_LOADED_POINTS)
                {
                    windowLength = MAX_LOADED_POINTS / optimizedOptions.Rate;
                }
                else
                {
                    windowLength = optimizedOptions.Length;
                }

                foreach (var sensorFrequency in optimizedOptions.SensorFrequencies)
                {
                    double sensorLength = sensorFrequency.SensorLength;
                    double length = optimizedOptions.Length;

                    double div = (sensorLength / length) * MAX_LOADED_POINTS;

                    sensorFrequency.SamplesToDisplay = (long) Math.Round(div);
                }

                totalDataPointsToLoad = optimizedOptions.Length;
                for (int i = 0; i < sensors.Count; i++)
                {
                    ISensor sensor = sensors[i];
                    SensorDataCapacity chartData = new SensorDataCapacity
                    {
                        Sensor = sensor,
                        Capacity = optimizedOptions.SensorFrequencies[i].SamplesToDisplay
                    };

                    sensorCountList.Add(chartData);
                }
                _mainDispatcher.BeginInvoke((Action)(() => { ChartData.CreateSeries(sensorCountList);})).Wait();

                long currentlyLoadedDataPoints = 0;

                IDisposable reader = null;
                _model.InitOnLoad(loggerId, sensors);
                for (int i = 0; i < sensors.Count; i++)
                {
                    ISensor sensor = sensors[i];

                    int sensorLastId = 0;

                    try
                    {
                        List<ChartObject> chartItems = _model.Load(loggerId, sensor.Id, startTime, optimizedOptions.SensorFrequencies[i].SamplesToDisplay, sensorLastId, ref reader);
                        currentlyLoadedDataPoints += chartItems.Count;

                        if (chartItems.Count == 0)
                        {
                            continue;
                        }

                        _mainDispatcher.BeginInvoke((Action)(() =>
                        {
                            ChartData.AddPoints(chartItems, false);
                            ChartData.IsLoaded = true;
                            ChartData.IsPaused = true;
                            ChartData.IsPauseEnabled = false;
                            ChartData.AppendPoints(false);
                        }), DispatcherPriority.Background);

                        sensorLastId = chartItems.Last().Id;
                    }
                    finally
                    {
                        reader?.Dispose();
                    }
                }

                ChartData.BinaryDateStart = optimizedOptions.StartTime;
                ChartData.BinaryDateEnd = optimizedOptions.EndTime;

                ChartData.WindowLength = windowLength;
            }, ProgressDialogSettings.WithSubLabel);

    
            _mainDispatcher.BeginInvoke((Action)(()=>ChartData.ShowPoints(false, true)));
        }

        #endregion

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public class SensorDataCapacity
        {
            public ISensor Sensor;
            public long Capacity;
        }
    }

}
