// Stand-in for SciChart's ranges (SciChart.Data.Model): a minimum and a maximum.
using System;

namespace SciChart.Data.Model
{
    public interface IRange
    {
        IComparable Min { get; }
        IComparable Max { get; }
    }

    /// <summary>
    /// Min and Max are read-only IComparable here, not SciChart's settable T.
    /// </summary>
    public class Range<T> : IRange where T : IComparable
    {
        public Range(T min, T max)
        {
            Min = min;
            Max = max;
        }

        public IComparable Min { get; }
        public IComparable Max { get; }
    }

    public class DoubleRange : Range<double>
    {
        public DoubleRange(double min, double max) : base(min, max) { }
    }

    public class DateRange : Range<DateTime>
    {
        public DateRange(DateTime min, DateTime max) : base(min, max) { }
    }
}
