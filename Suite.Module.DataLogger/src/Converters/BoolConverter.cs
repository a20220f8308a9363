/*
 * WPF value converter that hands bindings the logical negation of a boolean source value; it
 * supports one-way binding only, because converting back throws.
 */
using System;
using System.Windows.Data;

namespace Suite.Module.DataLogger.Converters
{
    class BoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
