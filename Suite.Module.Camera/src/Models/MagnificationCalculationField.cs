/*
 * Holds a magnification with an id and shows it as text with one or two decimals, so 2 gives
 * "2.0x" and 2.456 gives "2.46x".
 */
using Suite.Module.Camera.Models.Interfaces;

namespace Suite.Module.Camera.Models
{
    public class MagnificationCalculationField : IMagnificationCalculationField
    {
        private static string FormatDisplayValue(double valueToFromat)
        {
            return string.Format(string.Format("{0:0.0#}x", valueToFromat));
        }
        public string DisplayValue => FormatDisplayValue(Value);
        public double Value { get; set; }
        public long Id { get; set; }
    }
}
