// Stands in for the XAML Behaviors library for WPF (no registry serves it): the behavior base type,
// the one type the camera module names.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class Behavior : DependencyObject
    {
    }
}
