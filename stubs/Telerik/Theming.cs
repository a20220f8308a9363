// Stands in for Telerik UI for WPF: the application theme and its palette settings, kept as values.
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public class Theme
    {
    }

    public class Windows11Theme : Theme
    {
    }

    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }
    }

    public class Windows11Palette
    {
        public enum ColorVariation
        {
            System
        }

        public static Windows11Palette Palette { get; } = new Windows11Palette();

        private static ColorVariation _variation;

        /// <summary>
        /// Only the variation is stored and no palette colours change, unlike Telerik, which loads
        /// the preset's colours.
        /// </summary>
        public static void LoadPreset(ColorVariation variation)
        {
            _variation = variation;
        }

        public FontFamily FontFamily { get; set; }

        public Color AccentColor { get; set; }

        public Color AccentSelectedColor { get; set; }

        public Color SelectedColor { get; set; }

        public Color FocusColor { get; set; }

        public CornerRadius CornerRadius { get; set; }

        public Thickness FocusVisualMargin { get; set; }
    }
}
