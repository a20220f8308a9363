// Stands in for WPF's PresentationFramework in the test runs only: the dialog start location that
// Telerik's dialog parameters hold, and the application whose windows a dialog's owner is looked up
// in, so that Mono can compile the methods that offer a dialog on a path the tests don't take. No
// application runs here: Current stays null.
using System.Collections;
using System.Collections.Generic;

namespace System.Windows
{
    public enum WindowStartupLocation
    {
        Manual,
        CenterScreen,
        CenterOwner
    }

    public class Application
    {
        public static Application Current { get; }

        public WindowCollection Windows { get; } = new WindowCollection();
    }

    public class WindowCollection : IEnumerable
    {
        private readonly List<Window> _windows = new List<Window>();

        public IEnumerator GetEnumerator()
        {
            return _windows.GetEnumerator();
        }
    }
}
