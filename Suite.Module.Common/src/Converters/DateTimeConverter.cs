/*
 * WPF binding converter that shows a value as dash-separated day-month-year text with 24-hour
 * time, using the shared ToDateTime helper.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Suite.Module.Common.Converters
{
    public class DateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dt = Suite.Infrastructure.Converters.ValueConverter.ToDateTime(value);
            // The fixed pattern ignores the culture argument: two-digit day and month, four-digit
            // year, then hours, minutes and seconds.
            return dt.ToString("dd-MM-yyyy HH:mm:ss");
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so bindings using this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
