// Stands in for Telerik UI for WPF: the cartesian chart, its axes, series, behaviours and annotations as plain WPF elements holding their data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

namespace Telerik.Windows.Controls
{
    [ContentProperty("Series")]
    public class RadCartesianChart : Control
    {
        public RadCartesianChart()
        {
            // Series and annotations take the chart's DataContext, so their bindings see the chart's data.
            Series.CollectionChanged += (s, e) => ShareDataContext(e.NewItems);
            Annotations.CollectionChanged += (s, e) => ShareDataContext(e.NewItems);
        }

        public ObservableCollection<ChartBehavior> Behaviors { get; } = new ObservableCollection<ChartBehavior>();

        public ObservableCollection<CartesianSeries> Series { get; } = new ObservableCollection<CartesianSeries>();

        public ObservableCollection<CartesianChartAnnotation> Annotations { get; } = new ObservableCollection<CartesianChartAnnotation>();

        public CartesianAxis HorizontalAxis { get; set; }

        public CartesianAxis VerticalAxis { get; set; }

        public CartesianChartGrid Grid { get; set; }

        private Size _zoom = new Size(1, 1);

        public event EventHandler<ChartZoomChangedEventArgs> ZoomChanged;

        /// <summary>
        /// Takes any size unclamped and raises ZoomChanged with empty arguments; Telerik's chart
        /// keeps zoom between 1 and MaxZoom and reports the old and new zoom.
        /// </summary>
        public Size Zoom
        {
            get { return _zoom; }
            set
            {
                var previous = _zoom;
                _zoom = value;
                if (previous != value)
                    ZoomChanged?.Invoke(this, new ChartZoomChangedEventArgs());
            }
        }

        public Point PanOffset { get; set; }

        public DataTuple ConvertPointToData(Point point)
        {
            return ConvertPointToData(point, HorizontalAxis, VerticalAxis);
        }

        /// <summary>Maps a point on the chart to axis values, through the zoom and pan; outside the plot both values are null.</summary>
        public DataTuple ConvertPointToData(Point point, CartesianAxis horizontalAxis, CartesianAxis verticalAxis)
        {
            // Measures the point against the whole control, leaving no room for axes or titles;
            // Telerik's chart measures it against its plot area.
            if (point.X < 0 || point.Y < 0 || point.X > ActualWidth || point.Y > ActualHeight)
                return new DataTuple(null, null);
            var x = (point.X - PanOffset.X) / (ActualWidth * Zoom.Width);
            var y = 1 - (point.Y - PanOffset.Y) / (ActualHeight * Zoom.Height);
            return new DataTuple(ValueAt(horizontalAxis, x, true), ValueAt(verticalAxis, y, false));
        }

        /// <summary>
        /// Gives a double even for a DateTimeContinuousAxis, whose values become OLE Automation
        /// dates, where Telerik gives a DateTime; an axis without set limits spans its series' bare
        /// minimum and maximum, without the rounding out to whole steps of Telerik's automatic
        /// range.
        /// </summary>
        private object ValueAt(CartesianAxis axis, double fraction, bool horizontal)
        {
            var values = Series.Where(s => (horizontal ? s.HorizontalAxis ?? HorizontalAxis : s.VerticalAxis ?? VerticalAxis) == axis)
                .SelectMany(s => s.Values(horizontal)).ToList();
            var numerical = axis as NumericalAxis;
            var min = numerical != null && !double.IsNaN(numerical.Minimum) ? numerical.Minimum : values.DefaultIfEmpty(0).Min();
            var max = numerical != null && !double.IsNaN(numerical.Maximum) ? numerical.Maximum : values.DefaultIfEmpty(1).Max();
            if (numerical != null && numerical.IsInverse)
                fraction = 1 - fraction;
            return min + fraction * (max - min);
        }

        private void ShareDataContext(IList items)
        {
            foreach (FrameworkElement element in items ?? new object[0])
                if (element.ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue)
                    element.SetBinding(DataContextProperty, new Binding("DataContext") { Source = this });
        }
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    public enum ChartDragMode
    {
        Zoom,
        Pan
    }

    /// <summary>
    /// Holds only Both, of Telerik's None, Horizontal, Vertical and Both.
    /// </summary>
    public enum ChartPanZoomMode
    {
        Both
    }

    [Flags]
    public enum GridLineVisibility
    {
        None = 0,
        X = 1,
        Y = 2,
        XY = 3
    }

    public class ChartZoomChangedEventArgs : EventArgs
    {
    }

    public abstract class ChartBehavior : DependencyObject
    {
    }

    /// <summary>
    /// Changes neither Zoom nor PanOffset here; Telerik's behaviour zooms and pans the chart from
    /// mouse drags and the wheel.
    /// </summary>
    public class ChartPanAndZoomBehavior : ChartBehavior
    {
        public ChartDragMode DragMode { get; set; }

        public ChartPanZoomMode ZoomMode { get; set; } = ChartPanZoomMode.Both;

        public ChartPanZoomMode PanMode { get; set; } = ChartPanZoomMode.Both;
    }

    public class CartesianChartGrid : Control
    {
        public GridLineVisibility MajorLinesVisibility { get; set; }

        public GridLineVisibility StripLinesVisibility { get; set; }
    }

    public abstract class CartesianAxis : Control
    {
        public object Title { get; set; }

        public AxisHorizontalLocation HorizontalLocation { get; set; }

        public AxisVerticalLocation VerticalLocation { get; set; }
    }

    public abstract class NumericalAxis : CartesianAxis
    {
        public double Minimum { get; set; } = double.NaN;

        public double Maximum { get; set; } = double.NaN;

        public bool IsInverse { get; set; }
    }

    public class LinearAxis : NumericalAxis
    {
    }

    public class DateTimeContinuousAxis : CartesianAxis
    {
    }

    /// <summary>Reads a data point's value from an item.</summary>
    [TypeConverter(typeof(DataPointBindingConverter))]
    public abstract class DataPointBinding
    {
        public abstract object GetValue(object item);
    }

    public class PropertyNameDataPointBinding : DataPointBinding
    {
        public PropertyNameDataPointBinding()
        {
        }

        public PropertyNameDataPointBinding(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; set; }

        public override object GetValue(object item)
        {
            return TypeDescriptor.GetProperties(item)[PropertyName]?.GetValue(item);
        }
    }

    public class DataPointBindingConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return new PropertyNameDataPointBinding((string)value);
        }
    }

    /// <summary>Passes on its items, at most about SamplingThreshold of them, evenly spread.</summary>
    public class ChartDataSource : IEnumerable
    {
        public IEnumerable ItemsSource { get; set; }

        public int SamplingThreshold { get; set; }

        /// <summary>
        /// Keeps every step-th item as it is; Telerik's ChartDataSource instead groups items into
        /// buckets and aggregates each, averaging numbers by default.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            var items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var step = SamplingThreshold > 0 ? Math.Max(1, (items.Count + SamplingThreshold - 1) / SamplingThreshold) : 1;
            return items.Where((item, index) => index % step == 0).GetEnumerator();
        }
    }

    public abstract class CartesianSeries : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(CartesianSeries));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public CartesianAxis HorizontalAxis { get; set; }

        public CartesianAxis VerticalAxis { get; set; }

        public DataTemplate PointTemplate { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; } = 1;

        internal abstract IEnumerable<double> Values(bool horizontal);

        protected IEnumerable<double> Numbers(IEnumerable<object> values)
        {
            foreach (var value in values)
                if (value is DateTime)
                    yield return ((DateTime)value).ToOADate();
                else if (value != null)
                    yield return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        protected IEnumerable<object> Items => ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>();
    }

    public class ScatterPointSeries : CartesianSeries
    {
        public ObservableCollection<ScatterDataPoint> DataPoints { get; } = new ObservableCollection<ScatterDataPoint>();

        public DataPointBinding XValueBinding { get; set; }

        public DataPointBinding YValueBinding { get; set; }

        internal override IEnumerable<double> Values(bool horizontal)
        {
            var binding = horizontal ? XValueBinding : YValueBinding;
            return Numbers(DataPoints.Select(p => (object)(horizontal ? p.XValue : p.YValue))
                .Concat(binding == null ? Enumerable.Empty<object>() : Items.Select(binding.GetValue)));
        }
    }

    public class ScatterLineSeries : ScatterPointSeries
    {
        public DoubleCollection DashArray { get; set; }
    }

    public abstract class CategoricalSeries : CartesianSeries
    {
        public ObservableCollection<CategoricalDataPoint> DataPoints { get; } = new ObservableCollection<CategoricalDataPoint>();

        public DataPointBinding CategoryBinding { get; set; }

        public DataPointBinding ValueBinding { get; set; }

        internal override IEnumerable<double> Values(bool horizontal)
        {
            var binding = horizontal ? CategoryBinding : ValueBinding;
            return Numbers(DataPoints.Select(p => horizontal ? p.Category : p.Value)
                .Concat(binding == null ? Enumerable.Empty<object>() : Items.Select(binding.GetValue)));
        }
    }

    public class LineSeries : CategoricalSeries
    {
    }

    public class AreaSeries : CategoricalSeries
    {
        public Brush Fill { get; set; }
    }

    public abstract class CartesianChartAnnotation : Control
    {
    }

    public class CartesianCustomAnnotation : CartesianChartAnnotation
    {
        public object Content { get; set; }

        public object HorizontalValue { get; set; }

        public object VerticalValue { get; set; }
    }

    public class CartesianMarkedZoneAnnotation : CartesianChartAnnotation
    {
        public CartesianAxis HorizontalAxis { get; set; }

        public object HorizontalFrom { get; set; }

        public object HorizontalTo { get; set; }

        public object VerticalFrom { get; set; }

        public object VerticalTo { get; set; }

        public Brush Fill { get; set; }
    }

    public class CartesianGridLineAnnotation : CartesianChartAnnotation
    {
        public CartesianAxis Axis { get; set; }

        public object Value { get; set; }

        public Brush Stroke { get; set; }

        public double StrokeThickness { get; set; }

        public DoubleCollection DashArray { get; set; }
    }
}
