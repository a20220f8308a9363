// Stands in for WPF's PresentationFramework, which Mono lacks, in the test runs only (the serial tests copy it
// beside them): the window type that a driver's plug-in holds as a field and that the device manager's
// scan-issue dialog names (its owner is the active window), and the application and window start-up
// location that the modules' dialogs name, so that Mono can load them. Nothing is shown.
using System.Collections.Generic;

namespace System.Windows
{
    public class Window
    {
        public bool IsActive { get; set; }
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
