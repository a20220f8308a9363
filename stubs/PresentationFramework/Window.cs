// Stands in for WPF's PresentationFramework where Mono has none (the tests): the window type that the
// device manager's scan-issue dialog names (it picks the active window as its owner), so that the
// device manager's lambdas load. Nothing is shown.
namespace System.Windows
{
    public class Window
    {
        public bool IsActive { get; set; }
    }
}
