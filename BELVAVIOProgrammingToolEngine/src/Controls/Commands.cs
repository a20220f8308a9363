using System.Windows.Input;

namespace SequenceTool.Controls
{
    /// <summary>
    /// The main window's own commands: the about box, showing or hiding a pane (the pane is the
    /// parameter) and resizing the active document (a ResizeDocumentData is the parameter).
    /// </summary>
    public static class Commands
    {
        public static readonly RoutedUICommand ShowAboutBox = new RoutedUICommand("_About", "ShowAboutBox", typeof(Commands));

        public static readonly RoutedUICommand ViewDockableContent = new RoutedUICommand("View", "ViewDockableContent", typeof(Commands));

        public static readonly RoutedUICommand ResizeDocument = new RoutedUICommand("Size", "ResizeDocument", typeof(Commands));
    }
}
