/*
 * Holds the live chart state for a set of sensors: one series model per sensor plus one series of
 * comment markers, and the X and Y ranges shown on the chart surface. Incoming points follow a
 * two-step path. AddPoints buffers each batch per sensor, then ShowPoints appends the buffer to
 * the series and drops the oldest points once a series reaches its capacity. It also moves the
 * visible X window to end at the newest timestamp. The Y range is recalculated from the visible
 * series whenever visibility, interval, calibration mode or zoom changes. A dispatcher timer
 * refreshes each series' value labels four times a second.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.ViewModel;
using Suite.Module.Common.ViewModels;
using SciChart.Charting.Model.ChartData;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Data.Model;
using SciChart.Core.Extensions;
using SciChart.Charting.Visuals.RenderableSeries;
using Suite.Device.Interfaces;
using Telerik.Windows.Controls;
using DoubleRange = SciChart.Data.Model.DoubleRange;
using IRange = SciChart.Data.Model.IRange;
using Suite.Module.Export.ViewModels;
using Suite.Module.Export.Views;
using Suite.Module.LiveData.Models;
using System.Windows;
using Suite.Module.Common.Models;

namespace Suite.Module.LiveData.ViewModels
{
    public class ChartViewModel : Suite.Infrastructure.ViewModels.ViewModelBase
    {
        private ObservableCollection<SensorChartSeriesModel> _data;
        private SensorChartSeriesModel _commentsData;
        private int _chartInterval;
        /// <summary>
        /// Start at MaxValue so any real timestamp compared against it becomes the new earliest
        /// date; LastDate starts at the smallest date for the same reason.
        /// </summary>
        protected DateTime? FirstDate { get; set; } = DateTime.MaxValue;
        protected DateTime? LastDate { get; set; } = default(DateTime);
        private double _chartMaximumY;
        private double _chartMinimumY;
        private bool _showCalibratedData;
        private bool _isPaused;
        /// <summary>
        /// Set only by the first RecalculateMinMax call that finds a visible series, and never
        /// reset afterwards.
        /// </summary>
        private bool _firstCal = true;
        private bool _first = true;
        private readonly IAppInfrastructure _appInfrastructure;
        private bool _isPauseEnabled;
        private bool _isZoomed;

        public ChartViewModel(IAppInfrastructure appInfrastructure)
        {
            _appInfrastructure = appInfrastructure;
            ChartInterval = 5;
            IsPauseEnabled = true;
            IsLoaded = false;
            // Comment markers live in their own grey series with no sensor and a capacity of 1000
            // points; it is created after ChartInterval is set, so it gets the 5-minute interval.
            CommentsData = new SensorChartSeriesModel(null, new SolidColorBrush(Color.FromRgb(100, 100, 100)), ChartInterval, 1000);
            // Clearing is offered only while IsLoaded is false.
            ClearCommand = new RelayCommand(param => { ClearDialog(); }, e => !IsLoaded);
            ZoomOutGraph = new RelayCommand(param => { ZoomOutGraphClick(); });
            _updateLabelTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(.25) };
            _updateLabelTimer.Tick += OnUpdateLabelTimer;
            _updateLabelTimer.Start();
        }

        public ISciChartSurface Chart { get; set; }

        public ICommand ClearCommand { get; set; }

        public ICommand ZoomOutGraph { get; set; }
        public event EventHandler PauseResumeDataChanged;
        public event EventHandler UpdatePointsChanged;
        public event EventHandler ClearDataChanged;
        public event EventHandler ClearCommentsDataChanged;

        /// <summary>
        /// Each tooltip shows the point's X and Y with a fixed translucent grey; its RGB values
        /// match the comment-marker brush.
        /// </summary>
        public Func<SeriesInfo, object> TooltipDataContext
        {
            get
            {
                return delegate (SeriesInfo seriesInfo)
                {
                    return new
                    {
                        seriesInfo.XValue,
                        seriesInfo.YValue,
                        SeriesColor = new Color { A = 0x32, R = 0x64, G = 0x64, B = 0x64 }
                    };
                };
            }
        }

        public ObservableCollection<SensorChartSeriesModel> Data
        {
            get { return _data; }
            private set
            {
                _data = value;
                OnPropertyChanged(() => Data);
            }
        }
        public SensorChartSeriesModel CommentsData
        {
            get { return _commentsData; }
            set
            {
                _commentsData = value;
                OnPropertyChanged(() => CommentsData);
            }
        }
        /// <summary>
        /// Per-sensor buffer of points received since the last ShowPoints; rebuilt by AddPoints and
        /// cleared by AppendPoints.
        /// </summary>
        private Dictionary<ISensor, DateTimeSeries> _series;
        /// <summary>
        /// Minutes of data shown on the X axis, or -1 to show everything from the earliest point
        /// (see ScrollXScale).
        /// </summary>
        public int ChartInterval
        {
            get { return _chartInterval; }
            set
            {
                // Changing the interval discards any zoom.
                IsZoomed = false;
                _chartInterval = value;
                if (Chart?.RenderableSeries != null)
                {
                    // Lowers FirstDate to the earliest X value held by any series on the chart.
                    foreach (IRenderableSeries s in Chart.RenderableSeries)
                    {
                        var tmp = s.DataSeries.XMin.ToDateTime();
                        if (tmp < FirstDate)
                            FirstDate = s.DataSeries.XMin.ToDateTime();
                    }
                }

                // In the constructor Chart is still null, so this call does nothing there and
                // Data, which is also still null, is never read.
                UpdateChartDataOnIntervalChange();
                OnPropertyChanged(() => ChartInterval);
            }
        }

        public void HideAll()
        {
            if (Data != null)
            {
                foreach (var s in Data)
                {
                    s.IsVisible = false;
                }
            }
        }

        private bool _zoomYOnly;
        public bool ZoomYOnly
        {
            get { return _zoomYOnly; }
            set
            {
                _zoomYOnly = value;
                OnPropertyChanged(()=> ZoomYOnly);
            }
        }

        private bool _ignoreYScroll;
        public bool IgnoreYScroll
        {
            get { return _ignoreYScroll; }
            set
            {
                _ignoreYScroll = value;
                OnPropertyChanged(() => IgnoreYScroll);
            }
        }
        public bool ShowCalibratedData
        {
            get { return _showCalibratedData; }
            set
            {
                _showCalibratedData = value;
                if (Data != null)
                {
                    foreach (var x in Data)
                    {
                        x.ShowCalibratedPoints = _showCalibratedData;
                    }
                    // Listeners are told to clear before the Y range is recomputed for the newly
                    // chosen raw or calibrated values.
                    ClearDataChanged?.Invoke(this, null);
                    CommentsData.ShowCalibratedPoints = _showCalibratedData;
                    RecalYScrollY();
                }
                OnPropertyChanged(() => ShowCalibratedData);
            }
        }

        /// <summary>
        /// Buffers a batch of points; they only reach the chart when ShowPoints runs afterwards.
        /// The lock on this serializes concurrent batches.
        /// </summary>
        public void AddPoints(IList<ChartObject> chartItems)
        {
            lock (this)
            {
                if (chartItems != null && chartItems.Count > 0)
                {
                    if (_appInfrastructure.AppMode == AppMode.Loaded && _first)
                    {
                        // A fresh empty buffer is made for every sensor on each call, so only this
                        // batch is pending.
                        _series = Data.ToDictionary(chartSeries => chartSeries.Sensor,
                            chartSeries => new DateTimeSeries());
                        _first = false;
                    }
                    else
                    {
                        _series = Data.ToDictionary(chartSeries => chartSeries.Sensor,
                            chartSeries => new DateTimeSeries());
                    }
                    foreach (var item in chartItems)
                    {
                        if (_series.ContainsKey(item.Sensor))
                        {
                            _series[item.Sensor].X.Add(item.Category);
                            // A missing value becomes NaN, so X, Y and Y2 always stay the same
                            // length.
                            var y2 = item.ValueY2 ?? double.NaN;
                            double y;
                            // For internally calibrated sensors the plotted raw line also uses the
                            // calibrated value, e.g. ValueY 3.1 and ValueY2 2.9 both plot as 2.9.
                            if (item.Sensor.CalibrationType == Suite.Foundation.CalibrationType.Internal)
                            {
                                y = y2;
                            }
                            else
                            {
                                y = item.ValueY ?? double.NaN;
                            }
                            _series[item.Sensor].Y.Add(y);
                            _series[item.Sensor].Y2.Add(y2);
                            _series[item.Sensor].SensorId = item.Sensor.Id;
                        }

                        foreach (var s in Data)
                        {
#pragma warning disable 252,253
                            if (s.Sensor == item.Sensor)
                            {
                                s.AddData2(item);
                            }
#pragma warning restore 252,253
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flushes the buffer filled by AddPoints, so AddPoints must have run at least once before
        /// this is called. When recalculateY is true, the Y range is recomputed at most once, and
        /// only the first flagged series has its flag cleared.
        /// </summary>
        public void ShowPoints(bool recalculateY)
        {
            AppendPoints(_series);
            if (recalculateY)
            {
                foreach (var s in Data)
                {
                    if (s.NeedMinMaxRecalculation)
                    {
                        RecalYScrollY();
                        s.NeedMinMaxRecalculation = false;
                        break;
                    }
                }
            }
            ScrollXScale();
        }

        /// <summary>
        /// 24 × 60 × 60 = 86,400 points, one day of samples at one per second.
        /// </summary>
        const int ONE_DAYS_DATA_AT1_HZ = 24 * 60 * 60;

        private void AppendPoints(Dictionary<ISensor, DateTimeSeries> series)
        {
            foreach (var item in series)
            {
                foreach (var s in Data)
                {
                    if (s.Sensor == item.Key && item.Value.X.Count > 0)
                    {
                        // Once a series is full, as many of its oldest points are removed as the
                        // batch adds. For example, at a capacity of 86,400 a 10-point batch drops
                        // 10 and keeps the count at 86,400. Raw and calibrated data are trimmed
                        // together.
                        if (s.ChartData.Count >= s.Capacity)
                        {
                            s.ChartData.RemoveRange(0, item.Value.X.Count);
                            s.ChartDataCalibrated.RemoveRange(0, item.Value.X.Count);
                        }
                        if (item.Value.Y.Count >= 1)
                        {
                            s.ChartData.Append(item.Value.X, item.Value.Y);

                            // When the series is full, the visible start follows its oldest
                            // remaining point.
                            if (s.ChartData.Count >= s.Capacity)
                            {
                                FirstDate = s.ChartData.XMin?.ToDateTime();
                            }
                        }

                        if (item.Value.Y2.Count >= 1)
                        {
                            s.ChartDataCalibrated.Append(item.Value.X, item.Value.Y2);

                            // This checks the raw series' count, not the calibrated one.
                            if (s.ChartData.Count >= s.Capacity)
                            {
                                FirstDate = s.ChartData.XMin?.ToDateTime();
                            }
                        }
                    }

                    // LastDate becomes the latest timestamp in any buffer; this loop runs once for
                    // every series model.
                    foreach (var p in series.Values)
                    {
                        if (p.X.Count > 0 && p.X.Last() > LastDate) LastDate = p.X.Last();
                    }
                }
            }
            // This empties the _series field, which is the same dictionary ShowPoints passed in.
            _series.Clear();
        }

        public void RefreshComments(IList<Suite.Module.Common.Models.Comment> comments)
        {
            // A null or empty list returns early and leaves the existing markers on the chart.
            if (comments != null && comments.Count > 0)
            {
                ClearCommentsDataChanged?.Invoke(this, null);
                CommentsData.Clear();
                var chartPoints = new List<ChartObject>();
                foreach (var item in comments)
                {
                    // Y is only a placeholder; UpdateCmmentPoints sets the plotted height.
                    var y = 0;
                    var point = new ChartObject()
                    {
                        Category = item.Time,
                        Sensor = null,
                        ValueY = y,
                        Tooltip = $"{item.Time} {item.Text}"
                    };
                    chartPoints.Add(point);
                    CommentsData.AddData2(point);
                }
                UpdateCmmentPoints(chartPoints);
            }
        }

        /// <summary>
        /// Comment markers are drawn as a flat row near the top of the current Y range. For a
        /// positive maximum they sit at 80% of it, e.g. max 50 gives 40. A zero maximum gives 0.
        /// </summary>
        public void UpdateCmmentPoints(List<ChartObject> commentPoints)
        {
            if (CommentsData != null && commentPoints != null)
            {
                var series = new DateTimeSeries();
                var position = ChartMaximumY > 0 ? ChartMaximumY * .8d : ChartMaximumY * 1.2d;
                // If the maximum is negative, the row is placed 80% up from the minimum instead.
                // For example, min -60 and max -10 give a range of 50 and a position of -60 + 40 =
                // -20.
                if (ChartMaximumY < 0)
                {
                    var range = Math.Abs(ChartMaximumY - ChartMinimumY);
                    position = ChartMinimumY + (range * .8);

                }

                foreach (var item in commentPoints)
                {
                    series.X.Add(item.Category);
                    series.Y.Add(position);
                }
                if (series.X.Count > 0)
                {
                    // The same points go into both the raw and the calibrated series, so the
                    // markers stay put when ShowCalibratedData is toggled.
                    CommentsData.ChartData.Append(series.X, series.Y);
                    CommentsData.ChartDataCalibrated.Append(series.X, series.Y);

                }
            }
        }
        public void RecalYScrollY()
        {
            if (Data != null)
            {
                RecalculateMinMax();
                ScrollYScale();
            }
        }

        private void ScrollYScale()
        {
            // While zoomed, the user's Y range is left alone.
            if (Chart != null && !IsZoomed)
            {
                IRange yRange = new DoubleRange(ChartMinimumY, ChartMaximumY);
                Chart.YAxis.VisibleRange = yRange;
            }
        }
        public void ScrollXScale()
        {
            if (Chart == null) return;

            if (ChartInterval != -1)
            {
                // The window ends at the newest point. For example, LastDate 12:10 with an
                // interval of 5 gives FirstDate 12:05.
                if (LastDate != null) FirstDate = LastDate.Value.AddMinutes(-ChartInterval);
            }

            if (ChartInterval == -1)
            {
                if (Chart?.RenderableSeries != null && Chart.RenderableSeries.Count > 0)
                {
                    foreach (IRenderableSeries s in Chart.RenderableSeries)
                    {
                        var tmp = s.DataSeries?.XMin?.ToDateTime();
                        if (tmp != null && tmp < FirstDate) FirstDate = s.DataSeries.XMin?.ToDateTime();
                    }
                }
            }

            if (LastDate != null && FirstDate != null)
            {
                // While paused, the X range stays frozen unless only the Y axis is zoomed.
                if (IsPaused == false || ZoomYOnly)
                    Chart.XAxis.VisibleRange = new DateRange(FirstDate.Value, LastDate.Value);
            }

        }

        private void UpdateChartDataOnIntervalChange()
        {
            // Chart is checked first, so Data is read only once a chart is attached.
            if (Chart != null && Data.Count > 0)
            {
                foreach (var s in Data)
                {
                    s.ChartInterval = ChartInterval;
                }

                RecalculateMinMax();
                ScrollXScale();
                ScrollYScale();
            }
        }

        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                _isPaused = value;
                // The event is raised on every set, even when the value is unchanged.
                PauseResumeDataChanged?.Invoke(this, null);
                OnPropertyChanged(() => IsPaused);
            }
        }

        private double ChartMaximumY
        {
            get { return _chartMaximumY; }
            set
            {
                _chartMaximumY = value;
                OnPropertyChanged(() => ChartMaximumY);
            }
        }
        private double ChartMinimumY
        {
            get { return _chartMinimumY; }
            set
            {
                _chartMinimumY = value;
                OnPropertyChanged(() => ChartMinimumY);
            }
        }

        public bool IsLoaded { get; set; }

        public bool IsPauseEnabled
        {
            get { return _isPauseEnabled; }
            set
            {
                _isPauseEnabled = value;
                OnPropertyChanged(() => IsPauseEnabled);
            }
        }
        public event EventHandler CreateSeriesChanged;
        private readonly DispatcherTimer _updateLabelTimer;
        private void OnUpdateLabelTimer(object sender, EventArgs e)
        {
            // Data is null until CreateSeries.
            if (Data == null) return;
            foreach (var item in Data)
            {
                // Each tick uses the sensor's latest reading and passes it through the calibration
                // helper, then labels the series with whichever value matches ShowCalibratedData.
                var sensorValue = item.Sensor.GetLastValue(0.1, 1);
                var calibratedValue = _appInfrastructure.CalibrationsHelper.GetCalibratedValue(item.Sensor, sensorValue);
                item.UpdateLabels(ShowCalibratedData ? calibratedValue : sensorValue);
            }
        }

        private void ZoomOutGraphClick()
        {
            ZoomOut();
        }
        /// <summary>
        /// Replaces Data with a new collection even when sensors is null; in that case the
        /// collection stays empty and CreateSeriesChanged is not raised.
        /// </summary>
        public void CreateSeries(IList<ISensor> sensors)
        {
            int count = 1;
            Data = new Telerik.Windows.Data.RadObservableCollection<SensorChartSeriesModel>();
            if (sensors != null)
            {
                foreach (var s in sensors)
                {
                    // Colors come from a 1-based position in the sensor list.
                    var color = Suite.Utilities.Helper.GetSensorColor(count);
                    var cv = new SensorChartSeriesModel(s, color, ChartInterval, Capacity(s));
                    // Hiding or showing a series rescales Y to the visible ones, unless the user
                    // has zoomed.
                    cv.VisibilityChanged += delegate
                    {
                        if (IsZoomed) return;
                        RecalculateMinMax();
                        ScrollYScale();
                    };

                    Data.Add(cv);
                    ++count;
                }

                CreateSeriesChanged?.Invoke(this, null);
            }
        }
        /// <summary>
        /// Points a sensor's series keeps: one day at 1 Hz.
        /// </summary>
        protected virtual int Capacity(ISensor sensor)
        {
            return ONE_DAYS_DATA_AT1_HZ;
        }

        public event EventHandler ZoomedInChanged;
        public void ZoomIn(bool zoomGraph)
        {
            IsZoomed = true;
            // Zooming the graph pauses live scrolling, except when only the Y axis is zoomed.
            if (zoomGraph && !_zoomYOnly)
            { 
                IsPaused = true;
            }
            ZoomedInChanged?.Invoke(this, null);
            if (_appInfrastructure.AppMode == AppMode.Loaded)
                ScrollXScale();
        }

        public void ZoomOut()
        {
            // IsZoomed is cleared first, because ScrollYScale does nothing while it is true.
            // Setting IsPaused raises PauseResumeDataChanged, so the explicit call below makes
            // listeners see it a second time.
            IsZoomed = false;
            IsPaused = false;
            UpdatePointsChanged?.Invoke(this, null);
            PauseResumeDataChanged?.Invoke(this, null);

            RecalculateMinMax();
            ScrollYScale();
            ScrollXScale();
        }

        public bool IsZoomed
        {
            get { return _isZoomed; }
            set
            {
                _isZoomed = value;
                OnPropertyChanged(() => IsZoomed);
            }
        }
        /// <summary>
        /// Combines the Y extremes of all visible series over FirstDate..LastDate. MinY and MaxY
        /// decide which series wins, but the chart range is taken from RealMinY and RealMaxY.
        /// </summary>
        private void RecalculateMinMax()
        {
            if (Data != null)
            {
                var allData = default(ChartRange);
                // The seeds are int extremes, so after the first visible series has been seen, any
                // later series' values replace them on comparison.
                allData.MinY = int.MaxValue;
                allData.MaxY = int.MinValue;

                foreach (var sensor in Data)
                {
                    if (sensor.Visibility == Visibility.Visible)
                    {
                        // FirstDate and LastDate are read with .Value, so both must hold a date
                        // here.
                        var sensorData = sensor.RecalculateMinMax(FirstDate.Value, LastDate.Value);
                        if (_firstCal)
                        {
                            allData.MinY = sensorData.MinY;
                            allData.RealMinY = sensorData.RealMinY;
                            allData.MaxY = sensorData.MaxY;
                            allData.RealMaxY = sensorData.RealMaxY;
                            _firstCal = false;
                        }
                        else
                        {
                            if (sensorData.MinY < allData.MinY)
                            {
                                allData.MinY = sensorData.MinY;
                                allData.RealMinY = sensorData.RealMinY;
                                allData.CalculatedTime = sensorData.CalculatedTime;
                            }
                            if (sensorData.MaxY > allData.MaxY)
                            {
                                allData.MaxY = sensorData.MaxY;
                                allData.RealMaxY = sensorData.RealMaxY;
                                allData.CalculatedTime = sensorData.CalculatedTime;
                            }
                        }
                    }
                }

                // If no series is visible, both bounds stay at their default values.
                ChartMinimumY = allData.RealMinY;
                ChartMaximumY = allData.RealMaxY;
            }
        }


        void OnClearClosed(object sender, WindowClosedEventArgs e)
        {
            // The graph is cleared only when the user confirms; cancelling or closing the dialog
            // leaves it unchanged.
            if (e.DialogResult != null)
                if (e.DialogResult.Value.Equals(true))
                {
                    if (Data != null)
                    {
                        DoClear();
                    }
                }
        }

        private void ClearDialog()
        {
            RadWindow.Confirm(new DialogParameters
            {
                Content = "Are you sure you want to clear the graph?",
                Header = "Clear graph",
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                Closed = OnClearClosed
            });
        }

        protected void DoClear()
        {
            if (Data != null)
            {
                foreach (var s in Data)
                {
                    s.Clear();
                    
                }
            }
            ClearDataChanged?.Invoke(this, null);
            // Resetting FirstDate lets the next earliest-date comparison take the first new point;
            // LastDate is not reset.
            FirstDate = DateTime.MaxValue;
        }

        public virtual void Export()
        {
            // The export model receives the live series collection itself, not a snapshot.
            ExportHelper.ShowExportDialog(new LiveDataExportModel(_data, _appInfrastructure));
        }
    }
}
