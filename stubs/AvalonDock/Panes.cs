// Stand-in for AvalonDock's panes: each pane shows its contents as tabs.
using System.Windows.Controls;

namespace AvalonDock
{
    public class DockablePane : TabControl
    {
    }

    public class DocumentPane : TabControl
    {
    }
}
