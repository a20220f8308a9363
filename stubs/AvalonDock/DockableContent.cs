// Stand-in for AvalonDock's DockableContent: a panel that can be hidden and shown again.
using System.Windows;

namespace AvalonDock
{
    public enum DockableContentState
    {
        Docked,
        Hidden
    }

    public class DockableContent : ManagedContent
    {
        public DockableContentState State { get; private set; }

        public void Show()
        {
            Visibility = Visibility.Visible;
            State = DockableContentState.Docked;
        }

        public void Hide()
        {
            Visibility = Visibility.Collapsed;
            State = DockableContentState.Hidden;
        }
    }
}
