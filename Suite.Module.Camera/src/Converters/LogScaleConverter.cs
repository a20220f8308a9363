/*
 * WPF value converter that maps a bound number to its natural logarithm and back through the
 * exponential, so a control can move along a logarithmic scale.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Suite.Module.Camera.Converters
{
    public class LogScaleConverter : IValueConverter
    {
        public LogScaleConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string inputlogstring = value.ToString();
            if (string.IsNullOrWhiteSpace(inputlogstring))
            {
                return null;
            }
            // The text is parsed with the current thread culture, not the culture argument; for
            // example "100" converts to about 4.605.
            return Math.Log(double.Parse(inputlogstring));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Math.Exp((double)value);
        }
    }
}
