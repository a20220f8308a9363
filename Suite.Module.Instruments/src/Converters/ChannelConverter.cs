/*
 * Turns a zero-based channel index into a letter for WPF bindings, 0 to "A" up to 8 to "I". It
 * looks the letter up in a table that is built on first use and kept by the converter instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace Suite.Module.Instruments.Converters
{
    public class ChannelConverter : IValueConverter
    {
        private Dictionary<int, string> _values;

        private Dictionary<int, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<int, string>();
                    _values.Add(0, "A");
                    _values.Add(1, "B");
                    _values.Add(2, "C");
                    _values.Add(3, "D");
                    _values.Add(4, "E");
                    _values.Add(5, "F");
                    _values.Add(6, "G");
                    _values.Add(7, "H");
                    _values.Add(8, "I");
                }
                return _values;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed as int, so any other boxed type throws InvalidCastException,
            // and an index outside 0 to 8 throws KeyNotFoundException from the dictionary.
            // Example: 3 gives "D".
            return Values[(int)value];
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
