// Stand-in for AvalonDock's ResizingPanel: lays its panes out in a row or column.
using System.Windows.Controls;

namespace AvalonDock
{
    public class ResizingPanel : StackPanel
    {
    }
}
