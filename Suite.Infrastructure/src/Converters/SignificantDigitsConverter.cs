/*
 * A WPF value converter that turns a boxed double into text with six decimal places. It throws
 * InvalidOperationException on null or on input of any other type.
 */
using System;
using System.Windows.Data;

namespace Suite.Infrastructure.Converters
{
    public class SignificantDigitsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                throw new InvalidOperationException("Value may not be null");
            }

            // The as-cast yields null for every boxed type except double, so int or float values
            // also reach the exception.
            var booleanValue = value as double?;
            if (!booleanValue.HasValue)
            {
                throw new InvalidOperationException("Unexpected value type: " + value.GetType().Name);
            }

            // F6 rounds or pads to six decimals, e.g. 2 gives 2.000000. The culture argument is
            // unused, so the separator follows the current thread culture.
            return booleanValue.Value.ToString("F6");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                throw new InvalidOperationException("Value may not be null");
            }

            var booleanValue = value as bool?;
            if (!booleanValue.HasValue)
            {
                throw new InvalidOperationException("Unexpected value type: " + value.GetType().Name);
            }

            // Invert boolean value
            return !booleanValue.Value;
        }
    }
}
