/*
 * Shows a SensorUnit value as its description text via EnumHelper, keyed by the value's name;
 * ConvertBack leaves values untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Suite.Device.Enums;
using Suite.Utilities.Helpers;

namespace Suite.Module.Instruments.Converters
{
    public class SensorUnitValueConverter : IValueConverter
    {
        public object Convert(object sensorUnitsObj, Type targetType,
            object parameter, CultureInfo culture)
        {
            // A null bound value throws NullReferenceException from ToString.
            return EnumHelper<SensorUnit>.GetEnumDescription(sensorUnitsObj.ToString());
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
