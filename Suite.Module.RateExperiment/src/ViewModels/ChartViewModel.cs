/*
 * Drives a SciChart surface for one sensor series plus a slope-line series. Incoming batches go
 * through AddPoints into the Data series model and its calibrated data series. The Y range is then
 * recomputed from the points inside the CalculationStart..CalculationEnd window. The X axis is
 * scrolled to either the whole series or the last ChartInterval minutes. ChartMinimumY and
 * ChartMaximumY carry the computed Y range from RecalculateMinMax to ScrollYScale, while pause,
 * clear, export, series creation and point updates are announced through plain events with null
 * arguments for the hosting view to act on.
 */
namespace Suite.Module.RateExperiment.ViewModels
{
    using System;
    using Suite.Utilities.ViewModel;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Suite.Infrastructure;
    using Suite.Infrastructure.Enums;
    using Suite.Infrastructure.Interfaces;
    using Suite.Infrastructure.ViewModels;
    using Suite.Module.Common.Models;
    using Suite.Utilities;
    using Suite.Module.Common.ViewModels;
    using SciChart.Charting.Model.DataSeries;
    using SciChart.Charting.Visuals;
    using SciChart.Charting.Visuals.Axes;
    using SciChart.Data.Model;
    using Suite.Device.Interfaces;

    public class ChartViewModel : ChartViewModelBase
    {
        #region Fields
        /// <summary>
        /// Backing value of CalculationStart; together with the end value it bounds the time window
        /// that RecalculateMinMax asks the series to scan.
        /// </summary>
        private DateTime _calculationStartThreshold;
        private DateTime _calculationEndThreshold;
        private ObservableCollection<ChartObject> _commentPoints;
        /// <summary>
        /// Minutes of history shown on the X axis; -1 means the whole series from its first date.
        /// </summary>
        private int _chartInterval;
        private bool _canExport;
        private int _chartMaximumY;
        private int _chartMinimumY;
        private bool _isPaused = false;
        private readonly IAppInfrastructure _appInfrastructure;
        private bool _isPauseEnabled;
        private bool _isAutoCalculate = true;
        private bool _isSensorVisible = false;
        private bool _zoomYOnly = false;
        private bool _ignoreYScroll = false;

        /// <summary>
        /// True until RecalculateMinMax has taken its first range straight from the series; passing
        /// first = true re-arms it.
        /// </summary>
        private bool _firstCal = true;

        /// <summary>
        /// Raised by CreateSeries after the sensor and color have been assigned to Data.
        /// </summary>
        public event EventHandler CreateSeriesChanged;

        public event EventHandler ExportDataChanged;
        public SensorChartSeriesModel Data { get; set; }
        public SensorChartSeriesModel SlopeLine { get; set; }
        public ObservableCollection<ChartObject> CommentPoints
        {
            get
            {
                return _commentPoints;
            }

            set
            {
                _commentPoints = value;
                OnPropertyChanged(() => CommentPoints);
            }
        }

        public DateTime CalculationStart
        {
            get
            {
                return _calculationStartThreshold;
            }

            // Clamped so the window never inverts: a start later than CalculationEnd is stored as
            // CalculationEnd. Because each setter checks the other's current value, order matters;
            // moving the window later must set End before Start, or the new start is pulled back
            // to the old end.
            set
            {
                if (value <= CalculationEnd)
                {
                    _calculationStartThreshold = value;
                }
                else
                {
                    _calculationStartThreshold = CalculationEnd;
                }

                OnPropertyChanged(() => CalculationStart);
            }
        } 

        public DateTime CalculationEnd
        {
            get
            {
                return _calculationEndThreshold;
            }

            // Mirror of the start setter: an end earlier than CalculationStart is stored as
            // CalculationStart, e.g. start 10:00 and end set to 09:00 gives the window
            // 10:00..10:00.
            set
            {
                if (value >= CalculationStart)
                {
                    _calculationEndThreshold = value;
                }
                else
                {
                    _calculationEndThreshold = CalculationStart;
                }

                OnPropertyChanged(() => CalculationEnd);
            }
        }
        #endregion

        #region Commands
        public SciChartSurface Chart { get; set; }

        public event EventHandler PauseResumeDataChanged;

        public event EventHandler UpdatePointsChanged;

        public event EventHandler ClearDataChanged;

        public ICommand ClearCommand { get; set; }

        public ICommand ExportCommand { get; set; }
        #endregion

        #region Public

        public bool ZoomYOnly 
        { 
            get 
            { 
                return _zoomYOnly; 
            } 
            set 
            { 
                _zoomYOnly = value; 
                OnPropertyChanged(()=>ZoomYOnly);
            } 
        }

        public bool IgnoreYScroll 
        { 
            get 
            { 
                return _ignoreYScroll; 
            } 
            set 
            { 
                _ignoreYScroll = value; OnPropertyChanged(()=>IgnoreYScroll);
            } 
        }
        public int ChartInterval
        {
            get
            {
                return _chartInterval;
            }

            // Every assignment, even of the same value, pushes the interval into Data and rescales
            // both axes through UpdateChartDataOnIntervalChange.
            set
            {
                _chartInterval = value;
                UpdateChartDataOnIntervalChange();
                OnPropertyChanged(() => ChartInterval);
            }
        }

        public void EnableChart()
        {
            if (!Chart.IsEnabled)
            {
                Chart.IsEnabled = true;
            }
        }

        /// <summary>
        /// Appends one batch to Data: each item goes to the series model through AddData2 and also
        /// into two parallel lists that are appended to the calibrated series in one call.
        /// </summary>
        public void AddPoints(IList<ChartObject> chartItems)
        {
            EnableChart();
            if (chartItems != null && chartItems.Count > 0)
            {
                IList<DateTime> dates = new List<DateTime>();
                IList<double> val = new List<double>();
                foreach(var i in chartItems)
                {
                    dates.Add(i.Category);
                    // Items without ValueY2 become NaN rather than being dropped, so the dates and
                    // values lists stay the same length for Append.
                    double v = i.ValueY2.HasValue? i.ValueY2.GetValueOrDefault(): double.NaN;
                    val.Add(v);
                    Data.AddData2(i);
                }
                // The flag is raised right before it is tested, so every non-empty batch
                // recomputes the Y range; it is cleared afterwards and set true again on exit,
                // including for a null or empty batch.
                Data.NeedMinMaxRecalculation = true;
                // Once the calibrated series has reached Capacity, as many oldest points are
                // removed as the batch brings, e.g. capacity 1000, count 1000, batch 5: five
                // removed, five appended, count stays 1000.
                if (Data.ChartDataCalibrated.Count >= Data.Capacity)
                {
                    Data.ChartDataCalibrated.RemoveRange(0, dates.Count);
                }
                Data.ChartDataCalibrated.Append(dates, val);
                // The labels show the last value of the batch, which may be NaN.
                Data.UpdateLabels(val[val.Count - 1]);
                if (Data.NeedMinMaxRecalculation)
                {
                    RecalYScrollY();
                    Data.NeedMinMaxRecalculation = false;
                }
                ScrollXScale();
                // With loaded data the calculation window follows the batch span; Start is set
                // first, so if the batch lies wholly after the current End, the start is clamped
                // to that old End and only End moves to the batch's last date.
                if (_appInfrastructure.AppMode == AppMode.Loaded)
                {
                    CalculationStart = dates.First();
                    CalculationEnd = dates.Last();
                }
            }
            Data.NeedMinMaxRecalculation = true;
        }

        /// <summary>
        /// Same capacity trimming as AddPoints, applied to the slope-line series, whose model was
        /// built with 2 in the position where Data gets maxBufferLength.
        /// </summary>
        public void AddCalculationPoints(IXyDataSeries<DateTime, double> chartItems)
        {
            if (chartItems != null && chartItems.Count > 0)
            {
                List<DateTime> dates = new List<DateTime>();
                List<double> val = new List<double>();
                dates.AddRange(chartItems.XValues);
                val.AddRange(chartItems.YValues);
                if (SlopeLine.ChartDataCalibrated.Count >= SlopeLine.Capacity)
                {
                    SlopeLine.ChartDataCalibrated.RemoveRange(0, dates.Count);
                }
                SlopeLine.ChartDataCalibrated.Append(dates, val);
            }
        }

        /// <summary>
        /// Recomputes the Y limits and applies them to the axis; nothing happens once Disconnect
        /// has cleared Data.
        /// </summary>
        public void RecalYScrollY()
        {
            if (Data != null)
            {
                RecalculateMinMax();

                ScrollYScale();
            }
        }

        public void ScrollYScale()
        {
            if (Chart != null)
            {
                // The integer Y limits from RecalculateMinMax become the visible range; a hidden
                // series leaves the int.MaxValue/int.MinValue sentinels in them.
                IRange rangeY = new DoubleRange(ChartMinimumY, ChartMaximumY);
                Chart.YAxis.VisibleRange = rangeY;
            }
        }

        public void ScrollXScale()
        {
            if (Chart != null)
            {
                DateTime? firstTime = Data.FirstDate;
                DateTime? lastTime = Data.LastDate;

                // With an interval set, the window is the last ChartInterval minutes ending at the
                // newest point, e.g. interval 10 and last 12:30 give 12:20..12:30; with -1 it
                // starts at Data.FirstDate. The axis is left unchanged unless both ends are known.
                if (ChartInterval != -1 && lastTime.HasValue)
                {
                    firstTime = lastTime.Value.AddMinutes(-ChartInterval);
                }

                if (firstTime.HasValue && lastTime.HasValue)
                {
                    IRange rangeX = new DateRange(firstTime.Value, lastTime.Value);
                    Chart.XAxis.VisibleRange = rangeX;
                }
            }
        }

        /// <summary>
        /// Called from the ChartInterval setter; the constructor sets ChartInterval before Chart or
        /// Data exist, so that first call does nothing.
        /// </summary>
        private void UpdateChartDataOnIntervalChange()
        {
            if (Chart != null && Data != null)
            {
                Data.ChartInterval = ChartInterval;
                RecalculateMinMax();
                ScrollXScale();
                ScrollYScale();
            }
        }

        public void Clear()
        {
            if (Data != null)
            {
                Data.Clear();

                // Listeners are told only when there was a series to clear.
                if (ClearDataChanged != null)
                {
                    ClearDataChanged(this, null);
                }
            }
        }

        public bool IsPaused
        {
            get
            {
                return _isPaused;
            }

            set
            {
                _isPaused = value;

                // Raised on every assignment, before the property notification, even if the value
                // is unchanged.
                if (PauseResumeDataChanged != null)
                {
                    PauseResumeDataChanged(this, null);
                }

                OnPropertyChanged(() => IsPaused);
            }
        }

        public bool IsAutoCalculate
        {
            get
            {
                return _isAutoCalculate;
            }

            set
            {
                _isAutoCalculate = !value;
                OnPropertyChanged(() => IsAutoCalculate);
            }
        }

        public bool CanExport
        {
            get
            {
                return _canExport;
            }

            set
            {
                _canExport = value;
                OnPropertyChanged(() => CanExport);
            }
        }

        #endregion

        public int ChartMaximumY
        {
            get
            {
                return _chartMaximumY;
            }

            set
            {
                _chartMaximumY = value;
                OnPropertyChanged(()=>ChartMaximumY);
            }
        }

        public int ChartMinimumY
        {
            get
            {
                return _chartMinimumY;
            }

            set
            {
                _chartMinimumY = value;
                OnPropertyChanged(() => ChartMinimumY);
            }
        }

        public bool IsLoaded { get; set; }

        public bool IsPauseEnabled 
        {
            get
            {
                return _isPauseEnabled;
            }

            set
            {
                _isPauseEnabled = value;
                OnPropertyChanged(() => IsPauseEnabled);
            }
        }

        public bool IsSensorVisible
        {
            get
            {
                return _isSensorVisible;
            }

            set
            {
                _isSensorVisible = value;
                OnPropertyChanged(() => IsSensorVisible);
            }
        }

        #region .CTor
        public ChartViewModel(IAppInfrastructure appInfrastructure, int maxBufferLength)
        {
            _appInfrastructure = appInfrastructure;
            // Set before Data exists so the new series is created with -1, the whole-history
            // interval.
            ChartInterval = -1;
            IsPauseEnabled = true;
            IsLoaded = _appInfrastructure.AppMode == AppMode.Loaded;

            Data = new SensorChartSeriesModel((ISensor)null, (Brush)null, ChartInterval, maxBufferLength);
            Data.ShowCalibratedPoints = true;
            SlopeLine = new SensorChartSeriesModel((ISensor)null, (Brush)null, 0, 2);
            // Clear can only execute when the application was not started in Loaded mode; IsLoaded
            // is fixed here and not updated later.
            ClearCommand = new RelayCommand(param => Clear(), e => !IsLoaded);
            ExportCommand = new RelayCommand(
                param => Export());

            // Pausing is disabled for loaded data, overriding the true set above.
            if (AppMode.Loaded == _appInfrastructure.AppMode)
            {
                IsPauseEnabled = false;
            }

            // End is set before Start: both still hold DateTime.MinValue, and setting Start first
            // would clamp it to that MinValue end.
            DateTime now = SteadyClock.Now;
            CalculationEnd = now;
            CalculationStart = now;
        }
        #endregion
        
        /// <summary>
        /// After this, RecalYScrollY and RecalculateMinMax do nothing because of their null checks.
        /// </summary>
        public void Disconnect()
        {
            Data = null;
            SlopeLine = null;
        }

        private void Export()
        {
            if (ExportDataChanged != null)
            {
                ExportDataChanged(this, null);
            }
        }

        public void CreateSeries(ISensor sensor)
        {
            if (sensor != null)
            {
                int sensorCounter = 1;

                // The color comes from the 1-based position of the sensor with the same name in
                // the experiment sensor list; with several matches the last one wins, and with
                // none the color is left as it was.
                foreach (ISensor s in _appInfrastructure.DeviceManager.ExperimentSensors)
                {
                    if (sensor.Name == s.Name)
                    {
                        Data.Color = Helper.GetSensorColor(sensorCounter);
                    }

                    sensorCounter++;
                }

                Data.Sensor = sensor;
                Data.ChartInterval = ChartInterval;

                if (CreateSeriesChanged != null)
                {
                    CreateSeriesChanged(this, null);
                }
            }
        }

        public void ZoomIn()
        {
        }

        /// <summary>
        /// Listeners are notified first so they can refresh points and pause state before both axes
        /// are rescaled.
        /// </summary>
        public void ZoomOut()
        {
            if (UpdatePointsChanged != null)
            {
                UpdatePointsChanged(this, null);
            }

            if (PauseResumeDataChanged != null)
            {
                PauseResumeDataChanged(this, null);
            }
            RecalculateMinMax();
            ScrollYScale();
            ScrollXScale();
        }
        /// <summary>
        /// Asks Data for the min/max inside the calculation window and publishes the result through
        /// ChartMinimumY and ChartMaximumY.
        /// </summary>
        private void RecalculateMinMax(bool first = false)
        {
            if (Data != null)
            {
                ChartRange calRange;
                // Starts from inverted sentinels, and a fresh range is built on each call, so the
                // later-call branch below takes both of y's values unless they equal the
                // sentinels. If the series is not Visible, the sentinels themselves are published.
                calRange = new ChartRange() { MinY = int.MaxValue, MaxY = int.MinValue };

                if (first)
                {
                    _firstCal = true;
                }

                if (Data.Visibility == Visibility.Visible)
                {
                    ChartRange? y = Data.RecalculateMinMax(CalculationStart, CalculationEnd, true);

                    if (_firstCal)
                    {
                        calRange.MinY = y.Value.MinY;
                        calRange.MaxY = y.Value.MaxY;
                        _firstCal = false;
                    }
                    else
                    {
                        if (y.Value.MinY < calRange.MinY)
                        {
                            calRange.MinY = y.Value.MinY;
                            calRange.CalculatedTime = y.Value.CalculatedTime;
                        }

                        if (y.Value.MaxY > calRange.MaxY)
                        {
                            calRange.MaxY = y.Value.MaxY;
                            calRange.CalculatedTime = y.Value.CalculatedTime;
                        }
                    }
                }

                ChartMinimumY = calRange.MinY;
                ChartMaximumY = calRange.MaxY;
            }
        }
    }
}
