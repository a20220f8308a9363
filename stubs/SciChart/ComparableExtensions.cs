// Stand-in for SciChart's IComparable conversions (SciChart.Core.Extensions).
using System;

namespace SciChart.Core.Extensions
{
    public static class ComparableExtensions
    {
        public static DateTime ToDateTime(this IComparable value)
        {
            return (DateTime)value;
        }

        public static double ToDouble(this IComparable value)
        {
            return Convert.ToDouble(value);
        }
    }
}
