// Stand-in for AvalonDock's DockingManager: holds the docking layout as its content.
using System.Windows.Controls;

namespace AvalonDock
{
    public class DockingManager : ContentControl
    {
    }
}
