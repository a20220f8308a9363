/*
 * Maps a bound int or BritezaPreAmpRange value to display text: the value is converted to an int,
 * checked against the enum's defined members, and that member's Description attribute is returned,
 * or else its name. Null gives an empty string, and values that cannot become an int show their
 * own text.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using Suite.Device.Enums;

namespace Suite.Module.Calibration.Converters
{
    /// <summary>
    /// Converts BritezaPreAmpRange enum value to its Description attribute for display.
    /// </summary>
    public class PreAmpGainToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            // Accept int (from SelectedValue binding) or already an enum
            int intVal;
            try
            {
                intVal = System.Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return value.ToString();
            }

            // A number with no matching enum member is shown as its plain digits.
            if (!Enum.IsDefined(typeof(BritezaPreAmpRange), intVal))
                return intVal.ToString(CultureInfo.InvariantCulture);

            var ev = (BritezaPreAmpRange)intVal;
            var fi = typeof(BritezaPreAmpRange).GetField(ev.ToString());
            var attr = fi?.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>();
            // Members without a Description attribute fall back to their enum name.
            return attr?.Description ?? ev.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
