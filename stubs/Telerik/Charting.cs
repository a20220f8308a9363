// Stands in for Telerik UI for WPF: the chart data points, tuples and axis placements of the charting engine.
using System;

namespace Telerik.Charting
{
    public abstract class DataPoint
    {
        public object DataItem { get; set; }

        public object Label { get; set; }
    }

    public class CategoricalDataPoint : DataPoint
    {
        public object Category { get; set; }

        public double? Value { get; set; }
    }

    public class ScatterDataPoint : DataPoint
    {
        public double? XValue { get; set; }

        public double? YValue { get; set; }
    }

    public class DataTuple
    {
        public DataTuple(object firstValue, object secondValue)
        {
            FirstValue = firstValue;
            SecondValue = secondValue;
        }

        public object FirstValue { get; }

        public object SecondValue { get; }
    }

    public enum AxisHorizontalLocation
    {
        Left,
        Right
    }

    public enum AxisVerticalLocation
    {
        Bottom,
        Top
    }
}
