// Stands in for WPF's PresentationFramework, which Mono lacks, in the test runs only (the serial tests copy it
// beside them): the window type that a driver's plug-in holds as a field and that the device manager's
// scan-issue dialog names (its owner is the active window), so that Mono can load them. Nothing is shown.
namespace System.Windows
{
    public class Window
    {
        public bool IsActive { get; set; }
    }
}
