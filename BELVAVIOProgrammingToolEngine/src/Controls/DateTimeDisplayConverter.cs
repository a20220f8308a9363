/*
 * One-way converter that renders a bound DateTime as text via Conversion.ToString; a null or
 * non-DateTime value throws on the unboxing cast, and converting back is not supported.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using SequenceTool.Utils;

namespace SequenceTool.Controls
{
    public class DateTimeDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime dateTime = (DateTime)value;

            return Conversion.ToString(dateTime);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
