// Stand-in for SciChart's data series (SciChart.Charting.Model.DataSeries): X/Y values kept in
// append order, with counts and ranges computed from them. An empty series has default(T) ranges;
// NaN Y values are gaps and take no part in a range.
using System;
using System.Collections.Generic;
using SciChart.Data.Model;

namespace SciChart.Charting.Model.DataSeries
{
    public interface IDataSeries
    {
        IComparable XMin { get; }
        int Count { get; }
        void Clear();
    }

    public interface IXyDataSeries<TX, TY> : IDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        IList<TX> XValues { get; }
        IList<TY> YValues { get; }
        IRange YRange { get; }
        void Append(TX x, TY y);
        void Append(IEnumerable<TX> x, IEnumerable<TY> y);
        void RemoveRange(int startIndex, int count);
        IRange GetWindowedYRange(IRange xRange);
    }

    /// <summary>
    /// Takes no lock and accepts X values in any order, while SciChart's series locks its SyncRoot
    /// on each change and, unless AcceptsUnsortedData is set, throws when appended X values fall
    /// out of order.
    /// </summary>
    public class DataSeries<TX, TY> : IDataSeries
        where TX : IComparable
        where TY : IComparable
    {
        private readonly List<TX> _xValues = new List<TX>();
        private readonly List<TY> _yValues = new List<TY>();

        public IList<TX> XValues => _xValues;
        public IList<TY> YValues => _yValues;
        public int Count => _xValues.Count;

        public IRange XRange => RangeOf(_xValues, null);
        public IRange YRange => RangeOf(_yValues, null);
        public IComparable XMin => XRange.Min;
        public IComparable XMax => XRange.Max;
        public IComparable YMin => YRange.Min;
        public IComparable YMax => YRange.Max;

        public void Append(TX x, TY y)
        {
            _xValues.Add(x);
            _yValues.Add(y);
        }

        public void Append(IEnumerable<TX> x, IEnumerable<TY> y)
        {
            _xValues.AddRange(x);
            _yValues.AddRange(y);
        }

        public void RemoveRange(int startIndex, int count)
        {
            _xValues.RemoveRange(startIndex, count);
            _yValues.RemoveRange(startIndex, count);
        }

        public void Clear()
        {
            _xValues.Clear();
            _yValues.Clear();
        }

        /// <summary>
        /// Y range of the points whose X lies within xRange, ends included.
        /// </summary>
        public IRange GetWindowedYRange(IRange xRange)
        {
            return RangeOf(_yValues, i => _xValues[i].CompareTo(xRange.Min) >= 0 && _xValues[i].CompareTo(xRange.Max) <= 0);
        }

        private static Range<T> RangeOf<T>(List<T> values, Func<int, bool> include) where T : IComparable
        {
            var any = false;
            T min = default(T), max = default(T);
            for (var i = 0; i < values.Count; i++)
            {
                var value = values[i];
                if ((value is double d && double.IsNaN(d)) || (include != null && !include(i))) continue;
                if (!any || value.CompareTo(min) < 0) min = value;
                if (!any || value.CompareTo(max) > 0) max = value;
                any = true;
            }
            return new Range<T>(min, max);
        }
    }

    public class XyDataSeries<TX, TY> : DataSeries<TX, TY>, IXyDataSeries<TX, TY>
        where TX : IComparable
        where TY : IComparable
    {
    }
}
