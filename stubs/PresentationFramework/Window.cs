// Stands in for WPF's PresentationFramework, which Mono lacks, in the test runs only (the serial tests copy it
// beside them): the window type that a driver's plug-in holds as a field, so that Mono can load the plug-in.
// Nothing is shown.
namespace System.Windows
{
    public class Window
    {
    }
}
