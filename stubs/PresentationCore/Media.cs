// Stands in for WPF's PresentationCore where Mono has none (the tests): the brush types that the motor
// device interface and Suite.Utilities' Helper name, and the image type of the SequenceTool's statement
// view models (as property contexts) and of the application icon, so that the classes using them load.
// Nothing draws.
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }

    public abstract class Brush
    {
    }

    public sealed class SolidColorBrush : Brush
    {
    }

    /// <summary>The brushes Helper's sensor colours take.</summary>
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
    }
}
