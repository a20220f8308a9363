/*
 * Turns a bool connection flag into fixed English status text, one way only; a null or non-bool
 * value throws on the unboxing cast. The text is not looked up in the string resources.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace SequenceTool.Controls
{
    public class ConnectionStateDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool connectionState = (bool)value;

            return connectionState ? "Connected" : "Not connected";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
