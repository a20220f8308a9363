// Stands in for Telerik UI for WPF: the navigation namespace, which the code imports but takes no type from.
namespace Telerik.Windows.Controls.Navigation
{
    internal static class NamespaceMarker
    {
    }
}
