/*
 * Converter that negates a bool in both directions, for bindings that need the inverse of a flag.
 */
using System;
using System.Windows.Data;

namespace SequenceTool.Controls
{
    public class BooleanNotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null and non-bool input are rejected with InvalidOperationException rather than
            // passed through, and the message names the offending type.
            if (value == null)
            {
                throw new InvalidOperationException("Value may not be null");
            }

            bool? boolValue = value as bool?;

            if (!boolValue.HasValue)
            {
                throw new InvalidOperationException("Unexpected value type: " + value.GetType().Name);
            }

            return !boolValue.Value;
        }

        /// <summary>
        /// Repeats the same negation with the same checks, so a two-way binding round-trips: true
        /// shows as false and writes back as true.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                throw new InvalidOperationException("Value may not be null");
            }

            bool? boolValue = value as bool?;

            if (!boolValue.HasValue)
            {
                throw new InvalidOperationException("Unexpected value type: " + value.GetType().Name);
            }

            return !boolValue.Value;
        }
    }
}
