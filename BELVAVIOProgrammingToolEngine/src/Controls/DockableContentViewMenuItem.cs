using System.Windows.Controls;
using AvalonDock;

namespace SequenceTool.Controls
{
    /// <summary>
    /// A View menu item for a pane: titled like it, and checked while the pane is shown.
    /// </summary>
    public class DockableContentViewMenuItem : MenuItem
    {
        private readonly DockableContent content;

        public DockableContentViewMenuItem(DockableContent content)
        {
            this.content = content;
            Header = content.Title;
            Refresh();
        }

        public void Refresh()
        {
            IsChecked = content.State != DockableContentState.Hidden;
        }
    }
}
