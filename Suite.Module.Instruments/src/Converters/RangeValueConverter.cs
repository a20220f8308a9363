/*
 * Shows a DeviceRange value as its description text, looked up by the value's name through
 * EnumHelper; ConvertBack passes values through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Suite.Device.Enums;
using Suite.Utilities.Helpers;

namespace Suite.Module.Instruments.Converters
{
    public class RangeValueConverter : IValueConverter
    {
        public object Convert(object range, Type targetType,
            object parameter, CultureInfo culture)
        {
            // A null bound value throws NullReferenceException from ToString.
            return EnumHelper<DeviceRange>.GetEnumDescription(range.ToString());
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
