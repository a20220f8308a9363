// Stands in for WPF's PresentationCore where Mono has none (the tests only, which copy it beside them): the
// colour and brush types that the motor devices (a channel's LED), Suite.Utilities' Helper and the
// SequenceTool's call statement style name, and the image type of the SequenceTool's statement view models
// (as property contexts) and of the application icon (a Freezable, as in WPF; its bitmaps, the statement icons
// among them, are in Imaging.cs), and the visibility that the chart series and the STOX results keep, so that
// the classes using them load. Nothing draws.
namespace System.Windows.Media
{
    public abstract class ImageSource : Freezable
    {
    }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromRgb(byte r, byte g, byte b)
        {
            return new Color { A = 255, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
        }
    }

    public abstract class Brush
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    /// <summary>The brushes Helper's sensor colours and the SequenceTool's call statement style take.</summary>
    public static class Brushes
    {
        public static SolidColorBrush Blue { get; } = new SolidColorBrush();
        public static SolidColorBrush Red { get; } = new SolidColorBrush();
        public static SolidColorBrush Green { get; } = new SolidColorBrush();
        public static SolidColorBrush Orange { get; } = new SolidColorBrush();
        public static SolidColorBrush Purple { get; } = new SolidColorBrush();
        public static SolidColorBrush Brown { get; } = new SolidColorBrush();
        public static SolidColorBrush DeepPink { get; } = new SolidColorBrush();
        public static SolidColorBrush Teal { get; } = new SolidColorBrush();
        public static SolidColorBrush Olive { get; } = new SolidColorBrush();
        public static SolidColorBrush Navy { get; } = new SolidColorBrush();
        public static SolidColorBrush SteelBlue { get; } = new SolidColorBrush();
        public static SolidColorBrush AliceBlue { get; } = new SolidColorBrush();
    }
}

namespace System.Windows
{
    /// <summary>The visibility that the chart series and the STOX result view models keep.</summary>
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}
