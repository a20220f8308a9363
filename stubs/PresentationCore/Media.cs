// Stand-in for WPF's PresentationCore under Mono, which has no WPF: the types that the signatures of
// the tested classes name (a motor's LED brush, the application icon) and the members that their
// tested paths call. Nothing is drawn.
namespace System.Windows.Media
{
    public abstract class Brush
    {
    }

    public sealed class SolidColorBrush : Brush
    {
    }

    public abstract class ImageSource
    {
    }
}
