/*
 * Picks a WPF Visibility from a bool so that bound elements can be shown or hidden. The Visible
 * and Collapsed defaults can be swapped through the two properties, and the conversion only goes
 * one way.
 */
namespace Suite.Module.DataLogger.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Defaults give the usual mapping: true shows the element and false collapses it.
        /// </summary>
        public BoolToVisibilityConverter()
        {
            this.TrueValue = Visibility.Visible;
            this.FalseValue = Visibility.Collapsed;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that isn't a bool, null included, gives Collapsed even when FalseValue was
            // set to Hidden.
            if (!(value is bool))
            {
                return Visibility.Collapsed;
            }

            if ((bool) value)
            {
                return this.TrueValue;
            }

            return this.FalseValue;
        }

        /// <summary>
        /// Bindings using this converter must stay one-way, because a write-back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public Visibility TrueValue { get; set; }

        public Visibility FalseValue { get; set; }
    }
}
