/*
 * Drives a SciChart surface that plots one logger sensor's signal as a red line against a
 * reference sensor's signal as a purple line over time, and keeps six time markers on that data.
 * LoadData reads samples from ExperimentDB and pairs the two sensors row by row. AddPoints stores
 * those samples in RawData and fills the two line series, which CreateSeries must already have put
 * on Chart. The markers run from StartingPosition through ZeroStart, ZeroEnd, MeasureStart and
 * MeasureEnd to EndingPosition; each setter clamps against its neighbours and snaps to a sample
 * time in RawData, so RawData must hold data before outside times are assigned. LoadAnalysis and
 * SaveAnalysis move marker sets to and from StoxAnalysisSettings rows, and CreateDatasetSeries
 * builds a selectable series per sensor whose selection reloads the chart for that sensor.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Data.Model;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Common.Models;
using Suite.Module.Common.ViewModels;
using Suite.Module.DataLogger.Interfaces;
using Suite.ServiceAgent;
using Suite.Utilities;
using Suite.Utilities.Progressdialog;

namespace Suite.Module.DataLogger.ViewModels
{
     public class StoxChartViewModel : ChartViewModelBase, IStoxChartViewModel
     {

          private double _chartMaximumY;
          private double _chartMinimumY;
          private bool _isZoomed;
          private bool _zoomYOnly;
          private bool _ignoreYScroll;
          private bool _isPaused;
          
          public event EventHandler UpdatePointsChanged;
          public event EventHandler CreateSeriesChanged;
          public event EventHandler ClearDataChanged;


          /// <summary>
          /// Filled by both LoadData overloads with one entry per O2, STOX or Field sensor;
          /// CreateDatasetSeries reads it and does nothing while it is still null.
          /// </summary>
          public List<DataLoggerViewModel.SensorDataCapacity> sensorCountList;
          /// <summary>
          /// Index into DataSet of the sensor last passed to HideAllExceptSensorIdX while that
          /// sensor was hidden.
          /// </summary>
          private int selectedDataSet;
          private ObservableCollection<SensorChartSeriesModel> _dataSet;

          /// <summary>
          /// Created by CreateSeries: _series draws ValueY in red and _series2 draws ValueY2 in
          /// purple. AddPoints and HandleSensorChange dereference both, so CreateSeries has to run
          /// first.
          /// </summary>
          private FastLineRenderableSeries _series;
          private FastLineRenderableSeries _series2;


          /// <summary>
          /// Must be assigned before CreateSeries, AddPoints or Focus is called; AddPoints also
          /// casts it to SciChartSurface.
          /// </summary>
          public SciChart.Charting.Visuals.ISciChartSurface Chart { get; set; }
          public SensorChartSeriesModel Data { get; set; }
          /// <summary>
          /// sensorId and LoggerId are set by LoadData or LoadAnalysis and copied into new rows by
          /// SaveAnalysis.
          /// </summary>
          public long sensorId { get; set; }
          public long LoggerId { get; set; }
          public long AnalysisId { get; set; }

          /// <summary>
          /// Returns or sets the position
          /// </summary>
          private DateTime _zeroStartThreshold;
          /// <summary>
          /// Accepts values between StartingPosition and ZeroEnd and moves them to the time of the
          /// last RawData sample at or before them; values outside are clamped to the nearer bound
          /// without snapping. With samples at 10:00:00, 10:00:10 and 10:00:20, setting 10:00:15
          /// stores 10:00:10. If no sample lies at or before the value, Last throws
          /// InvalidOperationException, and this setter does not catch it.
          /// </summary>
          public DateTime ZeroStart
          {
               get { return _zeroStartThreshold; }

               set
               {
                    if (value <= ZeroEnd && value >= StartingPosition)
                    {
                         var dataFind = this.RawData.Where(d => d.Category <= value);
                         var category = dataFind.Last().Category;
                         _zeroStartThreshold = category;
                    }
                    else if (value > ZeroEnd)
                    {
                         _zeroStartThreshold = ZeroEnd;
                    }

                    else if (value < StartingPosition)
                    {
                         _zeroStartThreshold = StartingPosition;
                    }
                    else
                    {
                         var dataFind = this.RawData.Where(d => d.Category <= value);
                         var category = dataFind.Last().Category;
                         _zeroStartThreshold = category;
                    }
                    OnPropertyChanged(() => ZeroStart);
               }
          }

          /// <summary>
          /// Returns or sets the position
          /// </summary>
          private DateTime _zeroEndThreshold;
          /// <summary>
          /// Keeps ZeroStart &lt;= ZeroEnd &lt;= MeasureStart: an in-range value snaps to the last
          /// sample at or before it, a value before ZeroStart becomes ZeroStart, and any other
          /// value becomes MeasureStart.
          /// </summary>
          public DateTime ZeroEnd
          {
               get { return _zeroEndThreshold; }

               set
               {
                    if (value >= ZeroStart && value <= MeasureStart)
                    {
                         var dataFind = this.RawData.Where(d => d.Category <= value);
                         var category = dataFind.Last().Category;
                         _zeroEndThreshold = category;
                    }
                    else if (value < ZeroStart)
                    {
                         _zeroEndThreshold = ZeroStart;
                    }
                    else
                    {
                         _zeroEndThreshold = MeasureStart;
                    }
                    OnPropertyChanged(() => ZeroEnd);
               }
          }

          /// <summary>
          /// Returns or sets the position
          /// </summary>
          private DateTime _measureStartThreshold;
          /// <summary>
          /// Same rule between ZeroEnd and MeasureEnd: an in-range value snaps to a sample, a value
          /// after MeasureEnd becomes MeasureEnd, and one before ZeroEnd becomes ZeroEnd.
          /// </summary>
          public DateTime MeasureStart
          {
               get { return _measureStartThreshold; }

               set
               {
                    if (value <= MeasureEnd && value >= ZeroEnd)
                    {
                         var dataFind = this.RawData.Where(d => d.Category <= value);
                         var category = dataFind.Last().Category;
                         _measureStartThreshold = category;
                    }
                    else if (value > MeasureEnd)
                    {
                         _measureStartThreshold = MeasureEnd;
                    }

                    else
                    {
                         _measureStartThreshold = ZeroEnd;
                    }
                    OnPropertyChanged(() => MeasureStart);
               }
          }

          /// <summary>
          /// Returns or sets the position
          /// </summary>
          private DateTime _measureEndThreshold;
          /// <summary>
          /// Bounded by MeasureStart and EndingPosition. The checks read the neighbours' current
          /// values, so a time beyond a neighbour pins this marker to that neighbour rather than
          /// moving the neighbour. To move a whole set, reset the backing fields to
          /// DateTime.MinValue and assign from EndingPosition down, as LoadAnalysis and setMarkers
          /// do.
          /// </summary>
          public DateTime MeasureEnd
          {
               get { return _measureEndThreshold; }

               set
               {
                    if (value >= MeasureStart && value <= EndingPosition)
                    {
                         var dataFind = this.RawData.Where(d => d.Category <= value);
                         var category = dataFind.Last().Category;
                         _measureEndThreshold = category;
                    }
                    else if (value > EndingPosition)
                    {
                         _measureEndThreshold = EndingPosition;
                    }

                    else if (value < MeasureStart)
                    {
                         _measureEndThreshold = MeasureStart;
                    }
                    else
                    {
                         var dataFind = this.RawData.Where(d => d.Category <= value);
                         var category = dataFind.Last().Category;
                         _measureEndThreshold = category;
                    }
                    OnPropertyChanged(() => MeasureEnd);
               }
          }

          /// <summary>
          /// Returns or sets the position
          /// </summary>
          private DateTime _startingThreshold;
          /// <summary>
          /// Has only the upper bound ZeroStart. Unlike the other marker setters it catches and
          /// logs failures, so a value earlier than every sample leaves the old position in place
          /// and raises no change notification.
          /// </summary>
          public DateTime StartingPosition
          {
               get { return _startingThreshold; }

               set
               {
                    try
                    {
                         if (value <= ZeroStart)
                         {
                              var dataFind = this.RawData.Where(d => d.Category <= value);
                              var category = dataFind.Last().Category;
                              _startingThreshold = category;
                         }
                         else if (value > ZeroStart)
                         {
                              _startingThreshold = ZeroStart;
                         }
                         else
                         {
                              var dataFind = this.RawData.Where(d => d.Category <= value);
                              var category = dataFind.Last().Category;
                              _startingThreshold = category;
                         }
                         OnPropertyChanged(() => StartingPosition);
                    }
                    catch (Exception ex)
                    {
                         Log.Error(ex.ToString());
                    }
               }
          }

          /// <summary>
          /// Returns or sets the position
          /// </summary>
          private DateTime _endingThreshold;
          /// <summary>
          /// Has only the lower bound MeasureEnd, and a value before it is replaced by MeasureEnd.
          /// A value later than the last sample snaps to the last sample.
          /// </summary>
          public DateTime EndingPosition
          {
               get { return _endingThreshold; }

               set
               {
                    if (value >= MeasureEnd)
                    {
                         var dataFind = this.RawData.Where(d => d.Category <= value);
                         var category = dataFind.Last().Category;
                         _endingThreshold = category;
                    }
                    else if (value < MeasureEnd)
                    {
                         _endingThreshold = _measureEndThreshold;
                    }
                    else
                    {
                         var dataFind = this.RawData.Where(d => d.Category <= value);
                         var category = dataFind.Last().Category;
                         _endingThreshold = category;
                    }
                    OnPropertyChanged(() => EndingPosition);
               }
          }

          private readonly IAppInfrastructure _appInfrastructure;
          private int _chartInterval;
          private bool _isAutoCalculate;

          #region Properties

          /// <summary>
          /// Shared logger for this class; load, save and delete failures are written here instead
          /// of being rethrown.
          /// </summary>
          private static readonly ILog Log =
               LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

          /// <summary>
          /// Returns or sets the points
          /// </summary>
          private XyDataSeries<DateTime, double> _data;
          public XyDataSeries<DateTime, double> points
          {
               get
               {
                    return _data;
               }

               set
               {
                    _data = value;
                    OnPropertyChanged(() => points);
               }
          }

          /// <summary>
          /// Returns or sets the rawData
          /// </summary>
          public ObservableCollection<SensorChartSeriesModel> _dat;
          /// <summary>
          /// Backing list for RawData. Because it is public, code that writes it directly skips the
          /// RawData change notification. AddPoints, setMarkers and RecalYScrollY read it through
          /// this field.
          /// </summary>
          public List<ChartObject> _rawData;

          /// <summary>
          /// Samples currently plotted, in load order. The marker setters search this list for snap
          /// times, and ScrollYScale and ZoomOut take their ranges from it.
          /// </summary>
          public List<ChartObject> RawData
          {
               get { return _rawData; }
               set
               {
                    _rawData = value;
                    OnPropertyChanged(() => RawData);
               }
          }

          #endregion

          /// <summary>
          /// RawData starts as an empty list so that ScrollYScale and RecalYScrollY can check Count
          /// before any load. Data starts as a placeholder series model so that
          /// UpdateChartDataOnIntervalChange has something to update.
          /// </summary>
          public StoxChartViewModel(IAppInfrastructure appInfrastructure) : base()
          {
               _appInfrastructure = appInfrastructure;

               Data = new SensorChartSeriesModel(null, null, -1, 100);

               if (this.RawData == null)
               {
                    this.RawData = new List<ChartObject>();
               }

          }

          /// <summary>
          /// Setting the interval passes it on to Data and rescales both axes, but only once Chart
          /// has been assigned.
          /// </summary>
          public int ChartInterval
          {
               get { return _chartInterval; }
               set
               {
                    _chartInterval = value;
                    UpdateChartDataOnIntervalChange();
                    OnPropertyChanged(() => ChartInterval);
               }
          }

          public bool IsAutoCalculate
          {
               get { return _isAutoCalculate; }
               set
               {
                    _isAutoCalculate = !value;
                    OnPropertyChanged(() => IsAutoCalculate);
               }
          }

     
     

          /// <summary>
          /// Pushes ChartInterval into Data, then fits the X axis to StartingPosition through
          /// EndingPosition and the Y axis to RawData. Does nothing while Chart or Data is null.
          /// </summary>
          private void UpdateChartDataOnIntervalChange()
          {

               if (Chart != null)
               {
                    if (Data != null)
                    {
                         Data.ChartInterval = ChartInterval;

                         this.RecalculateMinMax();

                         ScrollXScale();

                         ScrollYScale();
                    }
               }
          }

          /// <summary>
          /// While true, the next RecalculateMinMax call takes Data's window range as it is; that
          /// call then clears the flag.
          /// </summary>
          private bool _firstCal = true;

          /// <summary>
          /// Asks Data for the Y range of the StartingPosition to EndingPosition window, and only
          /// while Data is visible. Passing true forces the first-calculation path again, which
          /// AddPoints does after it resets the markers.
          /// </summary>
          private void RecalculateMinMax(bool fir = false)
          {
               if (Data != null)
               {
                    var range = new ChartRange() { MinY = int.MaxValue, MaxY = int.MinValue };
                    if (fir)
                    {
                         _firstCal = true;
                    }
                    if (this.Data.Visibility == Visibility.Visible)
                    {
                         ChartRange? windowRange = this.Data.RecalculateMinMax(this.StartingPosition, this.EndingPosition, true);
                         if (this._firstCal)
                         {
                              range.MinY = windowRange.Value.MinY;
                              range.MaxY = windowRange.Value.MaxY;
                              this._firstCal = false;
                         }
                         else
                         {
                              if (windowRange.Value.MinY < range.MinY)
                              {
                                   range.MinY = windowRange.Value.MinY;
                                   range.CalculatedTime = windowRange.Value.CalculatedTime;
                              }
                              if (windowRange.Value.MaxY > range.MaxY)
                              {
                                   range.MaxY = windowRange.Value.MaxY;
                                   range.CalculatedTime = windowRange.Value.CalculatedTime;
                              }
                         }
                    }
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

          /// <summary>
          /// new func for load.
          /// </summary>
          public void LoadAnalysis(long id)
          {
               try
               {

                    using (var experimentDb = new ExperimentDB(SuiteConnection.ConnectionString))
                    {

                         // First throws when no row has this id; the catch below logs it, and the
                         // markers stay as they were because they have not been cleared yet.
                         var setting = experimentDb.StoxAnalysisSettings.Where(s => s.Id == id).First();

                         // All markers are cleared to DateTime.MinValue and then assigned from
                         // last to first. Each setter then checks against a later neighbour that
                         // is already set and an earlier one still at MinValue, so every stored
                         // time can land. A stored time of 0 or less copies the next later marker,
                         // and a missing EndPosition falls back to the current time. In-range
                         // values are snapped through RawData, so data must be loaded first; a
                         // failed snap stops the chain and is logged below, except in
                         // StartingPosition, which logs its own error.
                         _measureEndThreshold = _measureStartThreshold = _zeroEndThreshold = _zeroStartThreshold = _startingThreshold = DateTime.MinValue;
                         this.EndingPosition = setting.EndPosition > 0 ? UnixTimeConverter.FromDBTime(setting.EndPosition) : SteadyClock.Now;
                         this.MeasureEnd = setting.EndMeasure > 0 ? UnixTimeConverter.FromDBTime(setting.EndMeasure) : EndingPosition;
                         this.MeasureStart = setting.StartMeasure > 0 ? UnixTimeConverter.FromDBTime(setting.StartMeasure) : MeasureEnd;
                         this.ZeroEnd = setting.EndZero > 0 ? UnixTimeConverter.FromDBTime(setting.EndZero) : MeasureStart;
                         this.ZeroStart = setting.StartZero > 0 ? UnixTimeConverter.FromDBTime(setting.StartZero) : ZeroEnd;
                         this.StartingPosition = setting.StartPosition > 0 ? UnixTimeConverter.FromDBTime(setting.StartPosition) : ZeroStart;

                         this.sensorId = setting.SensorId;
                         this.LoggerId = setting.ExperimentId;
                         this.AnalysisId = id;
                    }
               }
               catch (Exception ex)
               {
                    Log.Warn("Failed to load STOX analysis", ex);
               }
          }

          /// <summary>
          /// Same steps as LoadAnalysis(long): the markers, sensorId and LoggerId all come from the
          /// stored row.
          /// </summary>
          public void LoadAnalysis(long id, int _sensorId)
          {
               try
               {

                    using (var experimentDb = new ExperimentDB(SuiteConnection.ConnectionString))
                    {

                         var setting = experimentDb.StoxAnalysisSettings.Where(s => s.Id == id).First();

                         _measureEndThreshold = _measureStartThreshold = _zeroEndThreshold = _zeroStartThreshold = _startingThreshold = DateTime.MinValue;
                         this.EndingPosition = setting.EndPosition > 0 ? UnixTimeConverter.FromDBTime(setting.EndPosition) : SteadyClock.Now;
                         this.MeasureEnd = setting.EndMeasure > 0 ? UnixTimeConverter.FromDBTime(setting.EndMeasure) : EndingPosition;
                         this.MeasureStart = setting.StartMeasure > 0 ? UnixTimeConverter.FromDBTime(setting.StartMeasure) : MeasureEnd;
                         this.ZeroEnd = setting.EndZero > 0 ? UnixTimeConverter.FromDBTime(setting.EndZero) : MeasureStart;
                         this.ZeroStart = setting.StartZero > 0 ? UnixTimeConverter.FromDBTime(setting.StartZero) : ZeroEnd;
                         this.StartingPosition = setting.StartPosition > 0 ? UnixTimeConverter.FromDBTime(setting.StartPosition) : ZeroStart;

                         this.sensorId = setting.SensorId;
                         this.LoggerId = setting.ExperimentId;
                         this.AnalysisId = id;
                    }
               }
               catch (Exception ex)
               {
                    Log.Warn("Failed to load STOX analysis", ex);
               }
          }

          /// <summary>
          /// new func for saving.
          /// </summary>
          public void SaveAnalysis()
          {
               try
               {

                    using (var experimentDb = new ExperimentDB(SuiteConnection.ConnectionString))
                    {

                         // Each call adds a new StoxAnalysisSetting row, and AnalysisId keeps its
                         // previous value.
                         StoxAnalysisSetting setting = new StoxAnalysisSetting();

                         // A marker still at DateTime.MinValue (Ticks 0) is stored as the next
                         // later marker's time, and EndingPosition falls back to the current time,
                         // which mirrors the fallbacks in LoadAnalysis. For example, an unset
                         // ZeroStart is saved with the same value as EndZero.
                         setting.EndPosition = this.EndingPosition.Ticks > 0 ? UnixTimeConverter.ToDBTime(EndingPosition) : UnixTimeConverter.ToDBTime(SteadyClock.Now);
                         setting.EndMeasure = this.MeasureEnd.Ticks > 0 ? UnixTimeConverter.ToDBTime(MeasureEnd) : setting.EndPosition;
                         setting.StartMeasure = this.MeasureStart.Ticks > 0 ? UnixTimeConverter.ToDBTime(MeasureStart) : setting.EndMeasure;
                         setting.EndZero = this.ZeroEnd.Ticks > 0 ? UnixTimeConverter.ToDBTime(ZeroEnd) : setting.StartMeasure;
                         setting.StartZero = this.ZeroStart.Ticks > 0 ? UnixTimeConverter.ToDBTime(ZeroStart) : setting.EndZero;
                         setting.StartPosition = this.StartingPosition.Ticks > 0 ? UnixTimeConverter.ToDBTime(StartingPosition) : setting.StartZero;

                         // Negative ids are stored as 0.
                         setting.SensorId = this.sensorId >= 0 ? this.sensorId : 0;
                         setting.ExperimentId = this.LoggerId >= 0 ? this.LoggerId : 0;

                         experimentDb.StoxAnalysisSettings.Add(setting);
                         experimentDb.SaveChanges();
                    }
               }
               catch (Exception ex)
               {
                    Log.Warn("Failed to Save STOX analysis", ex);
               }
          }

          /// <summary>
          /// Sets the X axis to start through end and the Y axis to bottom through top. DoubleRange
          /// takes the lower bound first, so top is the upper limit here. Chart must be assigned
          /// before this is called.
          /// </summary>
          public void Focus(DateTime start, DateTime end, double top, double bottom)
          {
               DateTime? nullable = new DateTime?(start);
               DateTime? nullable2 = new DateTime?(end);
               if (nullable != null && nullable2 != null)
               {
                    IRange visibleRange = new DateRange(nullable.Value, nullable2.Value);
                    this.Chart.XAxis.VisibleRange = visibleRange;
               }
               if (this.Chart != null)
               {
                    IRange visibleRange2 = new DoubleRange(bottom, top);
                    this.Chart.YAxis.VisibleRange = visibleRange2;
               }
          }
          /// <summary>
          /// Fits the Y axis to RawData's ValueY readings. The lower bound is the smallest reading
          /// when that is negative and 0 otherwise; the upper bound is the largest reading, raised
          /// to 110 when it is below 100. Readings from 5 to 60 give 0 to 110, readings from -3 to
          /// 250 give -3 to 250, and a maximum of 105 stays 105. Min and Max skip nulls; if every
          /// reading is null, both ends start at 0 and the range becomes 0 to 110.
          /// </summary>
          public void ScrollYScale()
          {
               if (Chart != null && RawData.Count > 0)
               {

                    var minVal = (from d in RawData select d.ValueY).ToList().Min();
                    var maxVal = (from d in RawData select d.ValueY).ToList().Max();

                    if (!maxVal.HasValue)
                         maxVal = 0;
                    if (!minVal.HasValue)
                         minVal = 0;

                    double? minim = 0;
                    double? maxim = maxVal;
               
                    if (minVal < 0) {
                         minim = minVal;
                    }
                    if (maxVal < 100)
                    {
                         maxim = 110;
                    }

                    IRange visibleRange = new DoubleRange((double)minim, (double)maxim);
                    this.Chart.YAxis.VisibleRange = visibleRange;
               }
          }
          /// <summary>
          /// Shows exactly the span from StartingPosition to EndingPosition on the X axis.
          /// </summary>
          public void ScrollXScale()
          {
               if (this.Chart != null)
               {
                    var startTime = StartingPosition;
                    var endTime = EndingPosition;

                    DateTime? nullable2 = new DateTime?(startTime);
                    DateTime? nullable3 = new DateTime?(endTime);
                    if (nullable2 != null && nullable3 != null)
                    {
                         IRange visibleRange2 = new DateRange(nullable2.Value, nullable3.Value);
                         this.Chart.XAxis.VisibleRange = visibleRange2;
                    }
               }
          }

          /// <summary>
          /// Replaces every series on Chart with the two line series that AddPoints fills, resets
          /// four markers, then raises CreateSeriesChanged.
          /// </summary>
          public void CreateSeries()
          {
               Chart.RenderableSeries.Clear();
               this._series = new FastLineRenderableSeries
               {
                    Stroke = Colors.Red,
                    Visibility = Visibility.Visible,
                    Name = "_xyline"
               };
               Chart.RenderableSeries.Add(_series);

               this._series2 = new FastLineRenderableSeries
               {
                    Stroke = Colors.Purple,
                    Visibility = Visibility.Visible,
                    Name = "xyline"
               };
               Chart.RenderableSeries.Add(_series2);

               // Each assignment is clamped by its neighbours. When EndingPosition is earlier than
               // now, all four markers end up equal to EndingPosition without any RawData lookup;
               // on a fresh instance that value is DateTime.MinValue.
               MeasureEnd = SteadyClock.Now;
               MeasureStart = SteadyClock.Now;
               ZeroEnd = SteadyClock.Now;
               ZeroStart = SteadyClock.Now;
               if (CreateSeriesChanged != null)
               {
                    CreateSeriesChanged(this, null);
               }
          }

          /// <summary>
          /// Clears zoom and pause and raises UpdatePointsChanged. It then calls Focus with, in
          /// argument order, the first and last sample times, the smallest reading below 10 (0 when
          /// there is none) and the largest positive reading. RawData must be non-empty and hold a
          /// positive reading, otherwise First or maxim.Value throws.
          /// </summary>
          public void ZoomOut()
          {
               IsZoomed = false;
               IsPaused = false;

               if (UpdatePointsChanged != null)
               {
                    UpdatePointsChanged(this, null);
               }
               var min = RawData.Where(d => d.ValueY < 10).Select(d => d.ValueY).ToList().Min();
               var minim = min.HasValue ? (double?)RawData.Where(d => d.ValueY < 10).Select(d => d.ValueY).ToList().Min() : (double?)0;
               var maxim = RawData.Where(d => d.ValueY > 0).Select(d => d.ValueY).ToList().Max();
               this.Focus(RawData.First().Category, RawData.Last().Category, minim.Value, maxim.Value);
          }

          public event EventHandler ZoomedInChanged;

          /// <summary>
          /// Returns or sets the ready to zoom state setter
          /// </summary>
          public bool IsZoomed
          {
               get
               {
                    return _isZoomed;
               }
               set
               {
                    _isZoomed = value;
                    OnPropertyChanged(() => IsZoomed);
               }
          }

          /// <summary>
          /// Returns or sets the paused state of chart
          /// </summary>
          public bool IsPaused
          {
               get
               {
                    return _isPaused;
               }
               set
               {
                    _isPaused = value;
                    OnPropertyChanged(() => IsPaused);
               }
          }

          /// <summary>
          /// Returns or sets the ignoreYScroll state of chart
          /// </summary>

          public bool IgnoreYScroll
          {
               get
               {
                    return _ignoreYScroll;
               }
               set
               {
                    _ignoreYScroll = value;
                    OnPropertyChanged(() => IgnoreYScroll);
               }
          }

          /// <summary>
          /// Returns or sets zoomYOnly state of chart
          /// </summary>
          public bool ZoomYOnly
          {
               get
               {
                    return _zoomYOnly;
               }
               set
               {
                    _zoomYOnly = value;
                    OnPropertyChanged(() => ZoomYOnly);
               }
          }

          /// <summary>
          /// Marks the chart as zoomed and raises ZoomedInChanged; the chart is paused only for a
          /// graph zoom that is not Y-only.
          /// </summary>
          public void ZoomIn(bool zoomGraph)
          {
               IsZoomed = true;

               if (zoomGraph && !_zoomYOnly)
               {
                    IsPaused = true;
               }

               if (ZoomedInChanged != null)
               {
                    ZoomedInChanged(this, null);
               }

               var appMode = _appInfrastructure.AppMode;
          }

          /// <summary>
          /// Collects every O2, STOX or Field sensor into sensorCountList. It then walks those
          /// sensors in query order and returns the samples of the first one whose row count is
          /// non-zero and equal to the single StoxRef sensor's count. That sensor's id and logger
          /// become sensorId and LoggerId. On a failure the error is logged and whatever has been
          /// collected so far is returned; when nothing matches, the list is empty.
          /// </summary>
          public IList<ChartObject> LoadData()
          {
               var dataRange = new List<ChartObject>();

               try
               {

                    using (var experimentDb = new ExperimentDB(SuiteConnection.ConnectionString))
                    {
                         var list = experimentDb.Sensors.Where(s => s.Type == "O2" || s.Type == "STOX" || s.Type == "Field").ToList();
                         var dateLine = experimentDb.Sensors.Where(s => s.Type == "StoxRef").FirstOrDefault();


                         sensorCountList = new List<DataLoggerViewModel.SensorDataCapacity>();

                         foreach (var item in list)
                         {
                              var sen1 = new Suite.Device.Sensors.Sensor(0, 0) { Id = item.Id, Name = item.Name };
                              var count = new DataLoggerViewModel.SensorDataCapacity { Sensor = sen1 };
                              sensorCountList.Add(count);

                         }

                         if (list.Count > 0 && dateLine != null)
                         {
                              var loggerMeasure = experimentDb.LoggerDatas.Where(m => m.SensorId == dateLine.Id).ToList();
                              foreach (var sensor in list)
                              {
                                   int dateIndex = 0;

                                   var loggerData = experimentDb.LoggerDatas.Where(m => m.SensorId == sensor.Id).ToList();

                                   // Pairing by position needs equal counts; a sensor with a
                                   // different count is skipped and the next one is tried.
                                   if (loggerData.Count == loggerMeasure.Count && loggerData.Count > 0)
                                   {
                                        foreach (var item in loggerData)
                                        {

                                             // Rows are paired by position, not by time: the nth
                                             // data row gets the nth reference row's signal as
                                             // ValueY2.
                                             ChartObject chartItem = new ChartObject
                                             {
                                                  Category = UnixTimeConverter.FromDBTime(item.Time),
                                                  ValueY = item.SensorSignal,
                                                  ValueY2 = loggerMeasure[dateIndex].SensorSignal
                                             };

                                             // Samples dated before 1900 or with a NaN signal are
                                             // dropped, but dateIndex still advances so that later
                                             // rows stay paired with their reference rows.
                                             if (chartItem.Category >= new DateTime(1900, 1, 1) && !(chartItem.ValueY.HasValue && double.IsNaN(chartItem.ValueY.Value)))
                                             {
                                                  dataRange.Add(chartItem);
                                             }

                                             ++dateIndex;
                                        }

                                        sensorId = sensor.Id;
                                        LoggerId = loggerData[0].LoggerId;
                                        // Returns on the first matching sensor, so later sensors
                                        // in the list are never read.
                                        return dataRange;
                                   }
                              }
                         }
                    }
               }
               catch (Exception ex)
               {
                    Log.Warn("Failed to load stox experiment data", ex);
               }

               return dataRange;
          }

          /// <summary>
          /// Like LoadData(), but for the sensor whose id is _sensorId. An id that is not in the
          /// list falls back to the first sensor, and an empty list throws and is logged. Nothing
          /// is returned unless both sensors have the same non-zero row count.
          /// </summary>
          public IList<ChartObject> LoadData(int _sensorId)
          {
               var dataRange = new List<ChartObject>();

               try
               {

                    using (var experimentDb = new ExperimentDB(SuiteConnection.ConnectionString))
                    {
                         var list = experimentDb.Sensors.Where(s => s.Type == "O2" || s.Type == "STOX" || s.Type == "Field").ToList();
                         var dateLine = experimentDb.Sensors.Where(s => s.Type == "StoxRef").ToList();

                         sensorCountList = new List<DataLoggerViewModel.SensorDataCapacity>();
                         Suite.Device.Sensors.Sensor sen1 = null;

                         foreach (var item in list)
                         {
                              sen1 = new Suite.Device.Sensors.Sensor(0, 0) { Id = item.Id, Name = item.Name };
                              var count = new DataLoggerViewModel.SensorDataCapacity { Sensor = sen1, };
                              sensorCountList.Add(count);
                         }

                         int idx = 0;
                         for (int i = 0; i < list.Count; i++)
                         {
                              if (list[i].Id == _sensorId)
                              {
                                   idx = i;
                                   break;
                              }
                         }

                         int stoxSensorId = (int)(list[idx].Id);
                         // A single reference sensor serves every data sensor. Otherwise the
                         // reference sensor is chosen by the same position as the data sensor.
                         // This relies on the two sensor lists being in matching order, and it
                         // needs at least idx+1 reference sensors.
                         int stoxRefId = (int)(dateLine[dateLine.Count == 1 ? 0 : idx].Id);

                         if (list.Count > 0 && dateLine != null)
                         {
                              // AsNoTracking reads the rows without Entity Framework change
                              // tracking, because they are only read and never saved back.
                              var loggerMeasure = experimentDb.LoggerDatas.AsNoTracking().Where(m => m.SensorId == stoxRefId).ToList();
                              var dateIndex = 0;
                              var loggerData = experimentDb.LoggerDatas.AsNoTracking().Where(m => m.SensorId == stoxSensorId).ToList();

                              if (loggerData.Count == loggerMeasure.Count && loggerData.Count > 0)
                              {
                                   foreach (var item in loggerData)
                                   {

                                        ChartObject chartItem = new ChartObject
                                        {
                                             Category = UnixTimeConverter.FromDBTime(item.Time),
                                             ValueY = item.SensorSignal,
                                             ValueY2 = loggerMeasure[dateIndex].SensorSignal,
                                             Sensor = sen1

                                        };

                                        // Same filter as LoadData(): dropped rows still advance
                                        // dateIndex, which keeps the pairing by position intact.
                                        if (chartItem.Category >= new DateTime(1900, 1, 1) && !(chartItem.ValueY.HasValue && double.IsNaN(chartItem.ValueY.Value)))
                                        {
                                             dataRange.Add(chartItem);
                                        }

                                        ++dateIndex;
                                   }

                                   sensorId = stoxSensorId;
                                   LoggerId = loggerData[0].LoggerId;
                                   return dataRange;
                              }
                         }
                    }
               }
               catch (OutOfMemoryException memEx)
               {
                    Log.Warn("Failed to load stox experiment data", memEx);
               }
               catch (Exception ex)
               {
                    Log.Warn("Failed to load stox experiment data", ex);
               }

               return dataRange;
          }

          /// <summary>
          /// Replaces the plotted data with chartItems. RawData takes the list itself, which must
          /// be a List&lt;ChartObject&gt; or the cast throws. Two fresh data series are built,
          /// ValueY for _series and ValueY2 for _series2, and every ValueY and ValueY2 must be
          /// non-null for the double casts. CreateSeries must have run first so that both series
          /// exist.
          /// </summary>
          public void AddPoints(IList<ChartObject> chartItems)
          {

               if (chartItems == null || chartItems.Count < 1)
               {
                    return;
               }

               ((SciChartSurface)Chart).IsEnabled = true;

               XyDataSeries<DateTime, double> newSet = new XyDataSeries<DateTime, double>();
               RawData = (List<ChartObject>)chartItems;

               XyDataSeries<DateTime, double> newSet2 = new XyDataSeries<DateTime, double>();

               foreach (var item in chartItems)
               {
                    newSet.Append(item.Category, (double)item.ValueY);
                    newSet2.Append(item.Category, (double)item.ValueY2);
               }

               _series.DataSeries = newSet;
               _series2.DataSeries = newSet2;


               // When ZeroStart is before the first sample or MeasureEnd is after the last, as
               // after a first load with markers still at DateTime.MinValue, all markers are reset
               // from the samples and the Y range is recalculated from scratch.
               if (ZeroStart < _rawData.First().Category || MeasureEnd > _rawData[_rawData.Count - 1].Category)
               {
                    setMarkers();
                    this.RecalculateMinMax(true);
               }
          }

          /// <summary>
          /// Add points for new functionality with multi data set selection / choice.
          /// </summary>
          public void AddPoints()
          {

               // Same as AddPoints(IList) but takes its list from DataPoints, which LoadDataPoints
               // sets; DataPoints must not be null here.
               if (DataPoints.Count < 1)
               {
                    return;
               }

               ((SciChartSurface)Chart).IsEnabled = true;

               XyDataSeries<DateTime, double> newSet = new XyDataSeries<DateTime, double>();
               RawData = (List<ChartObject>)DataPoints;

               XyDataSeries<DateTime, double> newSet2 = new XyDataSeries<DateTime, double>();

               foreach (var item in DataPoints)
               {
                    newSet.Append(item.Category, (double)item.ValueY);
                    newSet2.Append(item.Category, (double)item.ValueY2);
               }

               _series.DataSeries = newSet;
               _series2.DataSeries = newSet2;


               if (ZeroStart < _rawData.First().Category || MeasureEnd > _rawData[_rawData.Count - 1].Category)
               {
                    setMarkers();
                    this.RecalculateMinMax(true);
               }
          }

          /// <summary>
          /// Rebuilds DataSet with one series model for each sensorCountList entry that matches an
          /// experiment sensor by id, then shows only the first. The colour index is the matching
          /// sensor's 1-based position in ExperimentSensors: i restarts at 1 for each entry and
          /// grows by one per sensor checked, so a single match in third place gets
          /// GetSensorColor(3).
          /// </summary>
          public void CreateDatasetSeries() {

               var i = 1;
               DataSet = new ObservableCollection<SensorChartSeriesModel>();
               if (sensorCountList == null)
               {
                    return;
               }

               foreach (var item in sensorCountList)
               {
                    foreach (var item1 in _appInfrastructure.DeviceManager.ExperimentSensors)
                    {
                         if (item.Sensor.Id == item1.Id)
                         {
                              var sensorData = new SensorChartSeriesModel(item1, Helper.GetSensorColor(i), ChartInterval, (int)item.Capacity) { ShowCalibratedPoints = true };
                              // override Visibility event
                              sensorData.VisibilityChangedSTOX += (o, a) =>
                              {
                                   if (sensorData.IsVisible)
                                   {
                                        this.HideAllExceptSensorIdX((int)sensorData.Sensor.Id);
                                        HandleSensorChange(o, a);
                                        LoadDataPoints((int)sensorData.Sensor.Id);
                                        this.Clear();
                                   }
                              };
                              sensorData.ShowAvailableSensors = true;
                              sensorData.MainChartSurface = Chart;
                              DataSet.Add(sensorData);
                              ++i;
                         }
                         ++i;
                    }
                    i = 1;
               }

               HideAllExceptFirst();
          }

          /// <summary>
          /// Builds DataSet with only the series model for sensor_id and hides the sensor picker.
          /// Unlike CreateDatasetSeries it attaches no visibility handler, so this list never
          /// reloads data.
          /// </summary>
          public void CreateLoadedDatasetSeries(int sensor_id)
          {

               var i = 1;
               DataSet = new ObservableCollection<SensorChartSeriesModel>();

               foreach (var item1 in _appInfrastructure.DeviceManager.ExperimentSensors)
               {
                    if (sensor_id == item1.Id)
                    {
                         var sensorData = new SensorChartSeriesModel(item1, Helper.GetSensorColor(i), ChartInterval, 0) { ShowCalibratedPoints = true };
                         this.HideAllExceptSensorIdX((int)sensorData.Sensor.Id);
                         sensorData.ShowAvailableSensors = false;
                         OnPropertyChanged(() => sensorData.ShowAvailableSensors);
                         sensorData.MainChartSurface = Chart;
                         DataSet.Add(sensorData);
                         ++i;
                    }
                    ++i;
               }
          }

          /// <summary>
          /// Calls ClearAnalysis on a new StoxAnalyzeViewModel built from the same infrastructure;
          /// this instance's markers and data are left as they are.
          /// </summary>
          private void Clear()
          {
               StoxAnalyzeViewModel auto = new StoxAnalyzeViewModel(_appInfrastructure);
               auto.ClearAnalysis();
          }

          public bool IsSTOXVisible { get; set; }

          /// <summary>
          /// Empties both line series when the sending model is visible. The sender must be a
          /// SensorChartSeriesModel, and AddPoints must already have given both series data, or
          /// this throws.
          /// </summary>
          private void HandleSensorChange(object sender, EventArgs args)
          {
               var item = (SensorChartSeriesModel)sender;
               var s = item.Sensor.Id;

               if (item.IsVisible)
               {
                    _series.DataSeries.Clear();
                    _series2.DataSeries.Clear();
               }
          }

          /// <summary>
          /// Loads the samples of the sensor whose id is idx, plots them and then rescales; callers
          /// pass a sensor id here, not a list position.
          /// </summary>
          private void LoadDataPoints(int idx)
          {

               DataPoints = LoadData(idx);
               AddPoints(DataPoints);
               RecalYScrollY();
          }

          /// <summary>
          /// Last list loaded by LoadDataPoints; the parameterless AddPoints plots it.
          /// </summary>
          private IList<ChartObject> DataPoints { get; set; }

          /// <summary>
          /// Resets the markers when they no longer fit inside RawData, then pushes ChartInterval
          /// to Data and rescales both axes.
          /// </summary>
          public void RecalYScrollY()
          {
               if (_rawData != null && _rawData.Count > 0)
               {
                    if (ZeroStart < _rawData.First().Category || MeasureEnd > _rawData.Last().Category)
                    {
                         setMarkers();
                    }
               }
               this.UpdateChartDataOnIntervalChange();
          }
          /// <summary>
          /// Places default markers on sample positions: StartingPosition on the first sample,
          /// ZeroStart, ZeroEnd, MeasureStart and MeasureEnd on samples 20, 30, 40 and 50, and
          /// EndingPosition on the last. With one sample per second from 12:00:00, the zero span
          /// runs from 12:00:20 to 12:00:30 and the measure span from 12:00:40 to 12:00:50. RawData
          /// must hold at least one sample.
          /// </summary>
          public void setMarkers()
          {
               // Clearing every marker to MinValue first lets the end-first assignments below pass
               // their neighbour checks.
               _measureEndThreshold = _measureStartThreshold = _zeroEndThreshold = _zeroStartThreshold = _startingThreshold = DateTime.MinValue;
               try
               {
                    EndingPosition = _rawData.Last().Category;
                    MeasureEnd = _rawData[50].Category;
                    MeasureStart = _rawData[40].Category;
                    ZeroEnd = _rawData[30].Category;
                    ZeroStart = _rawData[20].Category;
                    StartingPosition = _rawData.First().Category;
               }
               catch (Exception)
               {

                    // With fewer than 51 samples, index 50 is out of range. All inner markers then
                    // collapse onto the first sample, while EndingPosition stays on the last.
                    EndingPosition = _rawData.Last().Category;
                    MeasureEnd = _rawData.First().Category;
                    MeasureStart = _rawData.First().Category;
                    ZeroEnd = _rawData.First().Category;
                    ZeroStart = _rawData.First().Category;
                    StartingPosition = _rawData.First().Category;
               }
          }

          /// <summary>
          /// Removes the StoxAnalysisSettings row with this id while a progress dialog is shown; a
          /// failure is logged together with the id and not rethrown.
          /// </summary>
          public void DeleteStoxAnalysis(long id)
          {
               // Processing
               ProgressDialog.Execute((Window)null, "Deleting experiment...", (bw =>
               {
                    using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
                    {
                         try
                         {
                              var analysis = db.StoxAnalysisSettings.Where(a => a.Id == id).FirstOrDefault();
                              db.StoxAnalysisSettings.Remove(analysis);

                              ProgressDialog.Report(bw, "Deleting data...");
                              db.SaveChanges();
                         }
                         catch (Exception ex)
                         {
                              Log.Warn("Failed to delete loggerexperiment " + id, ex);
                         }
                    }

               }), ProgressDialogSettings.WithSubLabel);
          }

          /// <summary>
          /// Series models offered for sensor selection; only CreateDatasetSeries and
          /// CreateLoadedDatasetSeries replace the collection.
          /// </summary>
          public ObservableCollection<SensorChartSeriesModel> DataSet
          {
               get { return _dataSet; }
               private set
               {
                    _dataSet = value;
                    OnPropertyChanged(() => DataSet);
               }
          }

          public void HideAllExceptFirst()
          {
               if (DataSet != null)
               {
                    for (var i = 0; i < DataSet.Count; i++)
                    {
                         // set the first visible.
                         if (i == 0)
                         {
                              DataSet[i].IsVisible = true;
                              continue;
                         }
                         DataSet[i].IsVisible = false;
                    }
               }
          }

          /// <summary>
          /// Hides every other visible set and leaves the target's own visibility as it is;
          /// selectedDataSet is updated only when the target is currently hidden. An id that is not
          /// in DataSet hides every set.
          /// </summary>
          public void HideAllExceptSensorIdX(int sensorIdX)
          {
               // set the current visible.
               if (DataSet != null)
               {
                    for (var i = 0; i < DataSet.Count; i++)
                    {
                         if (DataSet[i].Sensor.Id == sensorIdX && !DataSet[i].IsVisible)
                         {
                              selectedDataSet = i;
                              continue;
                         }
                         if (DataSet[i].Sensor.Id != sensorIdX && DataSet[i].IsVisible)
                         {
                              DataSet[i].IsVisible = false;
                              continue;
                         }
                    }
               }
          }

     }
}
