/*
 * Drives a live chart from a model of sensor readings. A dispatcher timer ticks at the model's
 * frequency, and each unpaused tick pulls the latest readings and comments from the model into the
 * chart view model; in Loaded mode a tick only scrolls and rescales the axes instead. Model events
 * rebuild the chart series and refresh comments. Chart events pause or resume the timer and decide
 * whether the Y axis is recalculated. Start must be called to run the model and timer, and closing
 * the experiment unhooks handlers, stops the timer, disconnects the model and nulls the model and
 * chart references.
 */
using System;
using System.Linq;
using System.Windows.Threading;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Module.LiveData.Models;
using log4net;
using System.Reflection;
using Suite.Module.Common.Models;
using Suite.Device.Interfaces;
using Suite.ServiceAgent;
using Telerik.Windows.Controls;
using System.Windows.Interop;
using System.Windows;

namespace Suite.Module.LiveData.ViewModels
{
    public class LiveDataViewModel : Suite.Infrastructure.ViewModels.ViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Its interval is read from Frequency once, in the constructor.
        /// </summary>
        private readonly DispatcherTimer _updateUiTimer;
        private readonly IAppInfrastructure _appInfrastructure;
        private ILiveDataModel _model;
        private ChartViewModel _chartData;

        /// <summary>
        /// The value is stored in the model, not here; the constructor sets it to 1, which becomes
        /// a one-second timer interval.
        /// </summary>
        public double Frequency
        {
            get { return _model.Frequency; }
            set { _model.Frequency = value; }
        }

        public ChartViewModel ChartData
        {
            get { return _chartData; }
            set
            {
                _chartData = value;
                OnPropertyChanged(() => ChartData);
            }
        }

        /// <summary>
        /// Passed to ShowPoints to ask for a Y-axis recalculation. It starts true, a zoom clears
        /// it, and any pause or resume sets it again.
        /// </summary>
        private bool RecalculateY { get; set; }

        public LiveDataViewModel(IAppInfrastructure appInfrastructure, ILiveDataModel model)
        {
            _appInfrastructure = appInfrastructure;
            _appInfrastructure.CloseExperiment += AppInfrastructureOnCloseExperiment;
            _model = model;
            _model.CreateSeriesChanged += ModelOnCreateSeriesChanged;
            _model.CommentsChanged += RefreshComments;

            RecalculateY = true;
            // Must be set before the timer is created, because the timer interval is read from it:
            // one second.
            Frequency = 1;

            ChartData = new ChartViewModel(_appInfrastructure);
            // A points update request from the chart runs the same update as a tick, but it skips
            // the pause check in OnUpdateUiTimer.
            ChartData.UpdatePointsChanged += delegate { UpdateChartData(); };
            ChartData.PauseResumeDataChanged += OnPauseResumeDataChanged;
            // After a zoom, Y stops auto-rescaling until the next pause or resume sets
            // RecalculateY again.
            ChartData.ZoomedInChanged += delegate{ RecalculateY = false; };
            _updateUiTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(Frequency) };
            _updateUiTimer.Tick += OnUpdateUiTimer;
        }

        /// <summary>
        /// Unhooks handlers, stops the timer and disconnects the model before dropping the
        /// references, so no further tick reaches the released objects.
        /// </summary>
        private void AppInfrastructureOnCloseExperiment(object sender, EventArgs eventArgs)
        {
            _appInfrastructure.CloseExperiment -= AppInfrastructureOnCloseExperiment;
            ChartData.PauseResumeDataChanged -= OnPauseResumeDataChanged;
            _model.CreateSeriesChanged -= ModelOnCreateSeriesChanged;
            _model.CommentsChanged -= RefreshComments;
            if (_updateUiTimer != null)
            {
                _updateUiTimer.Tick -= OnUpdateUiTimer;
                _updateUiTimer.Stop();
            }
            _model.Disconnect();
            _model = null;
            ChartData = null;
        }

        /// <summary>
        /// The constructor creates the timer without starting it, so nothing is polled until this
        /// is called.
        /// </summary>
        public void Start()
        {
            _model.Start();
            _updateUiTimer.Start();
        }

        private void RefreshComments(object sender, EventArgs eventArgs)
        {
            ChartData.RefreshComments(_model.Comments);
        }

        private void ModelOnCreateSeriesChanged(object sender, EventArgs eventArgs)
        {
            // Sensors may be null, and then null is passed to CreateSeries instead of throwing
            // here.
            ChartData.CreateSeries(_model.Sensors?.ToList());
        }

        /// <summary>
        /// Stopping the timer on pause keeps GetLastSensorsData from being polled while the chart
        /// is frozen.
        /// </summary>
        void OnPauseResumeDataChanged(object sender, EventArgs eventArgs)
        {
            RecalculateY = true;
            // ChartData is null once the experiment has been closed.
            if (ChartData != null)
            {
                if (ChartData.IsPaused)
                {
                    _updateUiTimer.Stop();
                }
                else
                {
                    _updateUiTimer.Start();
                }
            }
        }
        private void OnUpdateUiTimer(object sender, EventArgs e)
        {
            // Ticks that arrive while paused are skipped, which guards beside stopping the timer
            // on pause.
            if (ChartData.IsPaused == false)
            {
                UpdateChartData();
            }
        }

        private void UpdateChartData()
        {
            try
            {
                // In live mode each tick pulls new readings and comments. In Postrun mode it only
                // rescales the axes.
                if (_appInfrastructure.AppMode != AppMode.Loaded)
                {
                    var chartItems = _model.GetLastSensorsData();
                    // The readings have already been taken from the model at this point. If the
                    // chart has no Data, they are dropped and not kept for a later tick.
                    if (ChartData?.Data != null)
                    {
                        ChartData.AddPoints(chartItems);
                        ChartData.RefreshComments(_model.Comments);
                        ChartData.ShowPoints(RecalculateY);
                    }
                }
                else
                {
                    if (ChartData != null)
                    {
                        ChartData.ScrollXScale();
                        ChartData.RecalYScrollY();
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception from the model or chart is logged as a warning and swallowed, so
                // it does not escape the timer's tick. The next tick tries again.
                Log.Warn("LiveDatViewModel, UpdateChartData() - ", ex);
            }
        }
    }
}
