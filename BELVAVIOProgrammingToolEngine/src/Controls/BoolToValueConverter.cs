/*
 * Maps a bool binding to one of two configurable values, and maps back by matching against
 * TrueValue.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SequenceTool.Controls
{
    public class BoolToValueConverter<T> : IValueConverter
    {
        public T FalseValue { get; set; }
        public T TrueValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null maps to FalseValue; a non-bool value throws on the cast below.
            if (value == null)
            {
                return FalseValue;
            }

            return (bool)value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything other than TrueValue, including null, converts back to false.
            return value != null ? value.Equals(TrueValue) : false;
        }
    }

    public class BoolToStringConverter : BoolToValueConverter<string>
    {
    }
}
