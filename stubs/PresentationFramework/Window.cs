// Stands in for WPF's PresentationFramework, which Mono lacks, in the test runs only (the serial tests copy it
// beside them): the window type that a driver's plug-in holds as a field and that the device manager's
// scan-issue dialog names (its owner is the active window), the application and window start-up
// location that the modules' dialogs name, the window members of the application's licence window, the
// application's resources and view loading that the SequenceTool's statements and the rate experiment's
// chamber views take, and the progress dialog of Suite.Utilities (Controls.cs), so that Mono can load them.
// Nothing is shown.
using System.Collections.Generic;

namespace System.Windows
{
    /// <summary>
    /// ShowDialog raises Loaded and, when a Loaded handler has started work, returns once the window is closed
    /// (from any thread); a dialog that nothing would close returns at once, unanswered.
    /// </summary>
    public class Window : System.Windows.Controls.ContentControl
    {
        private readonly System.Threading.ManualResetEvent _closed = new System.Threading.ManualResetEvent(false);

        public bool IsActive { get; set; }

        public Window Owner { get; set; }

        public string Title { get; set; }

        public WindowStartupLocation WindowStartupLocation { get; set; }

        public ResizeMode ResizeMode { get; set; }

        public SizeToContent SizeToContent { get; set; }

        public bool? ShowDialog()
        {
            if (RaiseLoaded())
                _closed.WaitOne();
            return null;
        }

        public void Close()
        {
            _closed.Set();
        }
    }

    public enum ResizeMode
    {
        NoResize,
        CanMinimize,
        CanResize,
        CanResizeWithGrip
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

    /// <summary>
    /// Current is the application made last (the SequenceTool's tests make its AppBase; elsewhere none runs and it
    /// is null). As in WPF, the first use of the type registers the pack: scheme of resource URIs.
    /// </summary>
    public class Application
    {
        static Application()
        {
            IO.Packaging.PackUriHelper.Create(new Uri("application://"));
        }

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public WindowCollection Windows { get; } = new WindowCollection();

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        /// <summary>
        /// The view's markup is not read and nothing is drawn; a test may put in the domain's data, under
        /// "LoadComponent", an Action&lt;object&gt; that makes of the view what its markup would.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            (AppDomain.CurrentDomain.GetData("LoadComponent") as Action<object>)?.Invoke(component);
        }
    }

    public class ResourceDictionary : Collections.Hashtable
    {
    }
}
