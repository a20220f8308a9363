// Stands in for WPF's PresentationFramework, which Mono lacks, in the test runs only (the serial tests copy it
// beside them): the window type that a driver's plug-in holds as a field and that the device manager's
// scan-issue dialog names (its owner is the active window), the application and window start-up
// location that the modules' dialogs name, and the window members of the application's licence window,
// so that Mono can load them. Nothing is shown.
using System.Collections.Generic;

namespace System.Windows
{
    public class FrameworkElement
    {
        public object DataContext { get; set; }
    }

    public class Window : FrameworkElement
    {
        public bool IsActive { get; set; }

        public Window Owner { get; set; }

        public bool? ShowDialog()
        {
            return null;
        }

        public void Close()
        {
        }
    }

    public enum WindowStartupLocation
    {
        Manual,
        CenterScreen,
        CenterOwner
    }

    public class WindowCollection : List<Window>
    {
    }

    /// <summary>No application runs in the tests: Current is null.</summary>
    public class Application
    {
        public static Application Current { get; private set; }

        public WindowCollection Windows { get; } = new WindowCollection();
    }
}
