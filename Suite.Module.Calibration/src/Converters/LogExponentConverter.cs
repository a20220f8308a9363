using System.Globalization;
using System.Windows.Data;

namespace Suite.Module.Calibration.Converters
{
    /// <summary>
    /// Converts a calibration value (positive number) into its <b>log10</b> exponent for display.
    /// Example: value 0.001 -> "-3", value 0.003 -> Log10(0.003) = -2.523 -> "-2.5".
    /// </summary>
    public class LogExponentConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            double dbl;
            // A double is used directly; anything else goes through its invariant-culture string.
            if (value is double d)
                dbl = d;
            else if (value != null && double.TryParse(System.Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out var parsed))
                dbl = parsed;
            else
                return ""; // show blank for non-numeric / null

            // Log10 of zero or a negative is not a real number, so those values show blank.
            if (dbl <= 0)
                return ""; // blank when cannot convert

            var log = System.Math.Log10(dbl);
            // Within 1e-6 of an integer, show it without decimals, so 0.001 gives "-3" instead of
            // a float-error digit.
            var rounded = System.Math.Round(log);
            // If extremely close to an integer, show integer; else show up to 1 decimal
            if (System.Math.Abs(log - rounded) < 1e-6)
                return rounded.ToString("0", CultureInfo.InvariantCulture);
            // At most one decimal, e.g. 0.003 gives -2.523 and shows "-2.5".
            return log.ToString("0.#", CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
            => throw new System.NotSupportedException();
    }
}
