using System;
using Suite.Foundation.Converters;

namespace Suite.Infrastructure.Converters
{
    /// <summary>
    /// Turns stored and measured values into the text and dates the views show.
    /// </summary>
    public static class ValueConverter
    {
        /// <summary>
        /// A DateTime is kept as it is; a number is read as a database time.
        /// </summary>
        public static DateTime ToDateTime(object value)
        {
            if (value is DateTime dateTime)
                return dateTime;
            return UnixTimeConverter.FromDBTime(Convert.ToInt64(value));
        }

        /// <summary>
        /// A calibration value (slope, intercept, R²) with six decimals, as SignificantDigitsConverter shows it.
        /// </summary>
        public static string VisualValue(double value)
        {
            return value.ToString("F6");
        }

        /// <summary>
        /// A sensor signal with the four decimals that readings are stored with.
        /// </summary>
        public static string SignalVisualValue(double value)
        {
            return value.ToString("F4");
        }
    }
}
