/*
 * Holds one sensor's entry in a chart: a raw and a calibrated time series, a colour, a label, a
 * visibility and the y-axis range kept for that sensor. ShowCalibratedPoints chooses which series
 * the label and the range math use. Together with IsVisible, it sets the Visibility property and
 * the IsVisible flag of the renderable series in Chart that carry either data series. AddData2
 * only records sample times and sets NeedMinMaxRecalculation when a sample falls outside the
 * stored range or the stored range is older than the shown window. RecalculateMinMax then computes
 * a padded integer range and stores it for those checks. Clear and RecalculateMinMax take the same
 * lock, so the two never overlap.
 */
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Extensions;
using SciChart.Data.Model;
using Suite.ApplicationContext;
using Suite.Device;
using Suite.Device.Interfaces;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Converters;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;

namespace Suite.Module.Common.ViewModels
{
    public class SensorChartSeriesModel : ViewModelBase
    {
        /// <summary>
        /// Resolved from DependencyResolver in the constructor and used only for the calibration
        /// lookup in Label.
        /// </summary>
        private IAppInfrastructure appInfrastructure;
        private Visibility _visibility;
        private bool _showCalibratedPoints;
        private bool _canChangeVisibility;
        private bool _isVisible;
        private IXyDataSeries<DateTime, double> _chartData;
        private IXyDataSeries<DateTime, double> _chartDataCalibrated;
        /// <summary>
        /// Range from the last RecalculateMinMax call, with CalculatedTime set to the end time
        /// passed to it; AddData2 compares each new sample against it.
        /// </summary>
        private ChartRange _chartRange;
        /// <summary>
        /// Lock shared by Clear and RecalculateMinMax.
        /// </summary>
        private readonly object _monitor = new object();
        private System.Windows.Media.Brush _color;
        private ISensor _sensor;
        /// <summary>
        /// A sensor's entry with empty raw and calibrated series; capacity is the point count the
        /// chart keeps, chartInterval the shown minutes (-1 for all).
        /// </summary>
        public SensorChartSeriesModel(ISensor sensor, Brush color, int chartInterval, int capacity)
        {
            appInfrastructure = DependencyResolver.Instance.Get<IAppInfrastructure>();
            Sensor = sensor;
            // A null sensor is allowed: SensorName stays null and Label shows "Select a sensor".
            SensorName = sensor?.Name;
            Color = color;
            ChartInterval = chartInterval;
            Capacity = capacity;
            ChartData = new XyDataSeries<DateTime, double>();
            ChartDataCalibrated = new XyDataSeries<DateTime, double>();
            // Set last, after both series exist. Chart and MainChartSurface are still null at this
            // point, so this only sets Visibility to Visible and raises no visibility events.
            IsVisible = true;
        }

        public ISciChartSurface MainChartSurface { get; set; }
        public ISciChartSurface Chart { get; set; }
        public double LastSensorValue { get; set; }

        public IXyDataSeries<DateTime, double> ChartData
        {
            get { return _chartData; }
            set
            {
                _chartData = value;
                OnPropertyChanged("ChartData");
            }
        }

        public IXyDataSeries<DateTime, double> ChartDataCalibrated
        {
            get { return _chartDataCalibrated; }
            set
            {
                _chartDataCalibrated = value;
                OnPropertyChanged("ChartDataCalibrated");
            }
        }

        /// <summary>
        /// Each read returns a new function that maps a hovered point to its x and y values plus a
        /// fixed grey colour with alpha 50 of 255, so the colour is mostly transparent.
        /// </summary>
        public Func<SciChart.Charting.Model.ChartData.SeriesInfo, object> TooltipDataContext
        {
            get
            {
                return seriesInfo => new
                {
                    XValue = seriesInfo.XValue,
                    YValue = seriesInfo.YValue,
                    Color = new System.Windows.Media.Color { A = 50, R = 100, G = 100, B = 100 }
                };
            }
        }

        public ISensor Sensor
        {
            get { return this._sensor; }
            set
            {
                this._sensor = value;
                OnPropertyChanged(() => Sensor);
            }
        }

        public string SensorName { get; set; }

        public string SensorUnit
        {
            get { return SensorsHelper.GetSensorUnits(Sensor); }
        }

        public double Frequency { get; set; }

        public Brush Color
        {
            get { return _color; }
            set
            {
                _color = value;
                OnPropertyChanged(() => Color);
            }
        }

        /// <summary>
        /// Builds "Name (text)", where text is a unit, prefixed by the last value when the mode is
        /// not Multi. In calibrated view, a calibrated sensor uses the sensor's unit description
        /// for the two two-point types and the calibration's unit for any other type, or plain
        /// sensor units when no calibration is selected. An uncalibrated sensor gives "Not
        /// Calibrated". Raw view uses raw units, and a sensor whose calibration type is None uses
        /// sensor units.
        /// </summary>
        public string Label
        {
            get
            {
                if (Sensor == null)
                    return "Select a sensor";

                // True for any mode other than Multi; only then does the label read "Name (value
                // unit)" instead of "Name (unit)".
                bool multiconfigMode = Holder.Get().Mode != Mode.Multi;
                String tempUnitLabel;
                if (Sensor.CalibrationType != CalibrationType.None)
                {
                    if (ShowCalibratedPoints)
                    {
                        if (Sensor.IsCalibrated)
                        {
                            var calibration = this.appInfrastructure.CalibrationsHelper.GetSelectedCalibration(Sensor);

                            if (calibration == null)
                            {
                                tempUnitLabel = (multiconfigMode ? ValueConverter.SignalVisualValue(LastSensorValue) + " " : "") + SensorsHelper.GetSensorUnits(Sensor);
                            }
                            else
                            {
                                // This is an exact type comparison, so a subclass of either
                                // two-point type takes the else branch and shows the calibration's
                                // unit.
                                if (calibration.GetType() == typeof(TwoPointCalibration) || calibration.GetType() == typeof(BriteZaTwoPointCalibration))
                                {
                                    var EnumDescriptionForUnitString = GetEnumDescription(Sensor.Unit);
                                    tempUnitLabel = (multiconfigMode ? ValueConverter.SignalVisualValue(LastSensorValue) + " " : "") + EnumDescriptionForUnitString;
                                }
                                else
                                {
                                    var EnumDescriptionForUnitString = GetEnumDescription(calibration.Unit);
                                    tempUnitLabel = (multiconfigMode ? ValueConverter.SignalVisualValue(LastSensorValue) + " " : "") + EnumDescriptionForUnitString;
                                }
                            }
                        }
                        else
                        {
                            tempUnitLabel = "Not Calibrated";
                        }
                    }
                    else
                    {
                        tempUnitLabel = (multiconfigMode ? ValueConverter.SignalVisualValue(LastSensorValue) + " " : "") + SensorsHelper.GetSensorRawUnits(Sensor);
                    }
                }
                else
                {
                    tempUnitLabel = (multiconfigMode ? ValueConverter.SignalVisualValue(LastSensorValue) + " " : "") + SensorsHelper.GetSensorUnits(Sensor);
                }

                return Sensor.Name + " (" + tempUnitLabel + ")";
            }
        }

        public DateTime? FirstDate { get; set; }
        public DateTime? LastDate { get; set; }
        public int Capacity { get; }
        /// <summary>
        /// Minutes of data shown; -1 means no window, and AddData2 then uses FirstDate as the lower
        /// bound. The getter is private.
        /// </summary>
        public int ChartInterval { private get; set; }
        /// <summary>
        /// Set by AddData2; nothing in this class resets it.
        /// </summary>
        public bool NeedMinMaxRecalculation { get; set; }
        public static string GetEnumDescription(System.Enum value)
        {
            // Reads the DescriptionAttribute on the enum value's named field and falls back to the
            // value's name when the field has none.
            System.ComponentModel.DescriptionAttribute[] attributes = (System.ComponentModel.DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            return attributes != null && attributes.Any() ? attributes.First().Description : value.ToString();
        }

        public bool ShowAvailableSensors { get; set; }
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Visibility and the matching renderable series follow the flag. VisibilityChanged
                // is raised only when Chart is set, and VisibilityChangedSTOX only when
                // MainChartSurface is set, both before the IsVisible notification.
                _isVisible = value;
                Visibility = _isVisible ? Visibility.Visible : Visibility.Hidden;

                if (Chart != null)
                {
                    // Both the raw and the calibrated series are switched, whichever one is
                    // currently drawn.
                    foreach (var series in Chart.RenderableSeries)
                    {
                        if (series.DataSeries == ChartData)
                            series.IsVisible = _isVisible;
                        if (series.DataSeries == ChartDataCalibrated)
                            series.IsVisible = _isVisible;
                    }
                    VisibilityChanged?.Invoke(this, null);
                }

                if (MainChartSurface != null)
                {
                    VisibilityChangedSTOX?.Invoke(this, null);
                }


                OnPropertyChanged(() => IsVisible);
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                OnPropertyChanged(() => Visibility);
            }
        }

        public bool CanChangeVisibility
        {
            get { return _canChangeVisibility; }
            set
            {
                _canChangeVisibility = value;
                OnPropertyChanged(() => CanChangeVisibility);
            }
        }

        /// <summary>
        /// Setting this raises no change notification for itself or for Label; the label is
        /// refreshed through UpdateLabels.
        /// </summary>
        public bool ShowCalibratedPoints
        {
            get { return _showCalibratedPoints; }
            set
            {
                _showCalibratedPoints = value;

                // Without a sensor, visibility simply follows IsVisible.
                if (Sensor == null)
                {
                    this.Visibility = IsVisible ? Visibility.Visible : Visibility.Hidden;
                    this.CanChangeVisibility = true;

                    if (Chart != null)
                    {
                        foreach (var series in this.Chart.RenderableSeries)
                        {
                            if (series.DataSeries == ChartData)
                                series.IsVisible = this.IsVisible;
                            if (series.DataSeries == ChartDataCalibrated)
                                series.IsVisible = this.IsVisible;
                        }
                    }
                }
                else
                {
                    if (_showCalibratedPoints)
                    {
                        // In calibrated view, a sensor that has a calibration type but is not
                        // calibrated is Collapsed and its series are hidden. IsVisible keeps its
                        // value, so switching back to raw view restores the sensor.
                        if (Sensor.IsCalibrated || Sensor.CalibrationType == CalibrationType.None)
                        {
                            this.CanChangeVisibility = true;
                            this.Visibility = IsVisible ? Visibility.Visible : Visibility.Hidden;
                        }
                        else
                        {
                            this.CanChangeVisibility = true;
                            this.Visibility = Visibility.Collapsed;
                        }

                        if (this.Chart != null)
                        {
                            foreach (var series in this.Chart.RenderableSeries)
                            {
                                if (series.DataSeries == ChartData)
                                    series.IsVisible = this.Visibility == Visibility.Visible;
                                if (series.DataSeries == ChartDataCalibrated)
                                    series.IsVisible = this.Visibility == Visibility.Visible;
                            }

                        }

                        return;
                    }

                    if (_showCalibratedPoints) return;

                    // Raw view: visibility follows IsVisible again.
                    Visibility = IsVisible ? Visibility.Visible : Visibility.Hidden;
                    CanChangeVisibility = true;

                    if (Chart != null)
                    {
                        foreach (var series in Chart.RenderableSeries)
                        {
                            if (series.DataSeries == ChartData)
                                series.IsVisible = IsVisible;
                            if (series.DataSeries == ChartDataCalibrated)
                                series.IsVisible = IsVisible;
                        }
                    }
                }
            }
        }

        public event EventHandler VisibilityChanged;
        public event EventHandler VisibilityChangedSTOX;

        /// <summary>
        /// Nothing is appended to either series here; the method only tracks the date span and
        /// decides whether to set NeedMinMaxRecalculation.
        /// </summary>
        public void AddData2(ChartObject chartObject)
        {
            // A null FirstDate compares as false, so this line can only move an already set
            // FirstDate earlier.
            if (chartObject.Category < FirstDate)
                FirstDate = chartObject.Category;

            LastDate = chartObject.Category;

            // Example: ChartInterval 10 and a sample at 12:30 give minDate 12:20. If the stored
            // range was last computed for a time before 12:20, it covers data that is no longer
            // shown and a recalculation is flagged.
            if (IsVisible && FirstDate != null)
            {
                DateTime minDate = FirstDate.Value;
                if (ChartInterval != -1 && LastDate != null && LastDate != DateTime.MinValue && LastDate != null)
                    minDate = LastDate.Value.AddMinutes(-ChartInterval);

                if (_chartRange.CalculatedTime < minDate)
                {
                    NeedMinMaxRecalculation = true;
                    return;
                }

                // The value tested matches the series the range came from: ValueY2 in calibrated
                // view, ValueY otherwise. A null value never sets the flag.
                double? newVal = ShowCalibratedPoints ? chartObject.ValueY2 : chartObject.ValueY;

                if (newVal != null && (newVal > _chartRange.RealMaxY || newVal < _chartRange.RealMinY))
                    NeedMinMaxRecalculation = true;
            }
        }

        public void Clear()
        {
            lock (_monitor)
            {
                ChartData.Clear();
                ChartDataCalibrated.Clear();
            }
        }

        public void UpdateLabels(double lastSensorValue)
        {
            LastSensorValue = lastSensorValue;
            OnPropertyChanged(() => Label);
        }

        /// <summary>
        /// Pads the real range by 10% of its span on each side, floors and ceils the result to
        /// integers, and writes both the real and padded bounds into _chartRange, with
        /// CalculatedTime set to last. Example: 10.2 to 20.7 gives delta 1.05 and an axis from 9 to
        /// 22.
        /// </summary>
        public ChartRange RecalculateMinMax(DateTime first, DateTime last, bool forceAllDataRecalculation = false)
        {
            lock (_monitor)
            {
                var returnElem = ChartRange(first, last, forceAllDataRecalculation, _showCalibratedPoints ? ChartDataCalibrated : ChartData);

                double delta = Math.Abs(returnElem.RealMaxY - returnElem.RealMinY) * 0.1d;

                _chartRange.RealMinY = returnElem.RealMinY;
                _chartRange.RealMaxY = returnElem.RealMaxY;
                _chartRange.CalculatedTime = last;

                returnElem.MinY = (int)Math.Floor(returnElem.RealMinY - delta);
                returnElem.MaxY = (int)Math.Ceiling(returnElem.RealMaxY + delta);

                // A flat series would give a zero-height axis. All values at 5.0 give 5 to 5,
                // widened to 4 to 6. Equal bounds within -1..1, such as all values at 0 or an
                // empty series in the forced path, become -2 to 2.
                if (returnElem.MinY.Equals(returnElem.MaxY))
                {
                    if (returnElem.MinY < -1 || returnElem.MaxY > 1)
                    {
                        returnElem.MinY = returnElem.MinY - 1;
                        returnElem.MaxY = returnElem.MaxY + 1;
                    }
                    else
                    {
                        returnElem.MinY = -2;
                        returnElem.MaxY = 2;
                    }
                }

                _chartRange.MinY = returnElem.MinY;
                _chartRange.MaxY = returnElem.MaxY;

                return returnElem;
            }
        }

        /// <summary>
        /// Without force, uses the series' YRange over all points and truncates toward zero for the
        /// integer bounds. With force, it takes the x span from the smallest to the largest time
        /// and reads the windowed y range over that span.
        /// </summary>
        private ChartRange ChartRange(DateTime first, DateTime last, bool forceAllDataRecalculation, IXyDataSeries<DateTime, double> dataSeries)
        {
            ChartRange returnElem;

            if (!forceAllDataRecalculation)
            {
                returnElem = new ChartRange
                {
                    MinY = (int)dataSeries.YRange.Min.ToDouble(),
                    MaxY = (int)dataSeries.YRange.Max.ToDouble(),
                    RealMinY = dataSeries.YRange.Min.ToDouble(),
                    RealMaxY = dataSeries.YRange.Max.ToDouble()
                };
            }
            else
            {
                // For an empty series this is returned with MinY set to int.MaxValue, MaxY set to
                // int.MinValue and both real bounds at 0. RecalculateMinMax reads only the real
                // bounds, so it turns this into -2 to 2.
                returnElem = new ChartRange { MinY = int.MaxValue, MaxY = int.MinValue };

                if (dataSeries.XValues?.Count <= 0)
                    return returnElem;

                DateTime minX = dataSeries.XValues.Min();
                DateTime maxX = dataSeries.XValues.Max();

                var xRange = new DateRange(minX, maxX);
                var newRange = dataSeries.GetWindowedYRange(xRange);

                returnElem.RealMaxY = newRange.Max.ToDouble();
                returnElem.MaxY = (int)returnElem.RealMaxY;
                returnElem.RealMinY = newRange.Min.ToDouble();
                returnElem.MinY = (int)returnElem.RealMinY;
            }

            return returnElem;
        }
    }
}
