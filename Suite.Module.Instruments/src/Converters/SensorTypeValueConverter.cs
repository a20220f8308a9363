/*
 * Renders a SensorType value as its description through EnumHelper, looked up by the value's name;
 * ConvertBack returns its input as is.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Suite.Device.Enums;
using Suite.Utilities.Helpers;

namespace Suite.Module.Instruments.Converters
{
    public class SensorTypeValueConverter : IValueConverter
    {
        public object Convert(object sensorType, Type targetType,
             object parameter, CultureInfo culture)
        {
            // A null bound value throws NullReferenceException at ToString.
            return EnumHelper<SensorType>.GetEnumDescription(sensorType.ToString());
        }

        public object ConvertBack(object value, Type targetType,
              object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
