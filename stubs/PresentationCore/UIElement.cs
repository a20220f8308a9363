// Stands in for WPF's PresentationCore in the test runs only: the element and routed event types under the
// progress dialog of Suite.Utilities, which the split of the old database runs its work in. Nothing is drawn.
namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class UIElement
    {
    }

    public enum SizeToContent
    {
        Manual,
        Width,
        Height,
        WidthAndHeight
    }
}
