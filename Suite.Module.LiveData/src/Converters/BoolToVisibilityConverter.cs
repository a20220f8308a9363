using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Suite.Module.LiveData.Converters
{
    /// <summary>
    /// Конвертер из bool в Visibility. 
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Visible, когда bool равен true.
        /// </summary>
        public Visibility TrueValue { get; set; }

        /// <summary>
        /// Visible, когда bool равен false.
        /// </summary>
        public Visibility FalseValue { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BoolToVisibilityConverter"/> class.
        /// </summary>
        public BoolToVisibilityConverter()
        {
            // set defaults
            TrueValue = Visibility.Visible;
            // By default true maps to Visible and false to Collapsed; both can be overridden, for
            // example in XAML.
            FalseValue = Visibility.Collapsed;
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-bool input, including null, gives null.
            if (!(value is bool))
            {
                return null;
            }
            return (bool) value ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values matching neither setting give null. If both settings are equal, true is
            // returned.
            if (Equals(value, TrueValue))
            {
                return true;
            }
            if (Equals(value, FalseValue))
            {
                return false;
            }
            return null;
        }

        #endregion
    }
}
