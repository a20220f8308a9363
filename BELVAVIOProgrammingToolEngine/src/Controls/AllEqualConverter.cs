/*
 * Multi-value converter that yields true when every bound value equals the first and false
 * otherwise. It works in one direction only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Effects;

namespace SequenceTool.Controls
{
    public class AllEqualConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool allEqual = true;

            // Zero or one value counts as all equal, so the result starts true. Values {1, 1, 2}
            // stop at the third and return false.
            if (values.Length > 1)
            {
                object first = values[0];

                foreach (object value in values)
                {
                    if (!Equals(value, first))
                    {
                        allEqual = false;
                        break;
                    }
                }
            }

            return allEqual;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
