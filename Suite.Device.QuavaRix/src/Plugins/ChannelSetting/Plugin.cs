using System;
using System.Windows.Threading;

namespace Suite.Device.QuavaRix.Plugins.ChannelSetting
{
    internal class Plugin : Suite.Device.Plugins.IPlugin
    {
        /// <summary>
        /// Closes any open window on its own dispatcher thread and stops any further window from
        /// being shown by this instance.
        /// </summary>
        public void HandleDisconnect()
        {
            lock (stateMonitor)
            {
                if (currentWindow != null)
                {
                    System.Diagnostics.Trace.Assert(currentWindowDispatcher != null);

                    var window = currentWindow;
                    currentWindowDispatcher.BeginInvoke(new Action(() => window.Close()));
                }

                isReady = false;
            }
        }

        public bool Activate(Suite.Device.Plugins.ActivationContext context)
        {
            var show = false;

            lock (stateMonitor)
            {
                // Only one window at a time, and none at all after a disconnect.
                if (isReady && currentWindow == null)
                {
                    if (!(context.MotorDevice is MotorDevice motorDevice))
                    {
                        throw new ArgumentException("Unexpected device type");
                    }

                    // Records the dispatcher of the calling thread, which is the thread that runs
                    // ShowDialog below and must close the window.
                    var dispatcher = Dispatcher.CurrentDispatcher;
 
                    var window = new MainWindow
                    {
                        Topmost = true,
                        Owner = currentWindow
            };


                    var viewModel = new ViewModel(motorDevice, 1, dispatcher, new DialogService());
                    window.DataContext = viewModel;

                    currentWindow = window;
                    currentWindowDispatcher = dispatcher;

                    show = true;
                }
            }

            if (show)
            {
                // Showing a window and pumping a dispatcher frame are interwovenly blocking calls. Note that the call to ShowDialog
                // is within this try-finally block, so the rest of this block will always be executed, even if an exception is
                // thrown.
                try { currentWindow.ShowDialog(); }
                finally
                {
                    // Reset current window and dispatcher, allowing another window to be shown at the next opportunity.
                    lock (stateMonitor)
                    {
                        currentWindow = null;
                        currentWindowDispatcher = null;
                    }
                }
            }

            // True only if this call showed the window, which has closed again by the time it
            // returns.
            return show;
        }

        public string Title
        {
            get { return Constants.DESCRIPTION; }
        }

        public Uri IconUri
        {
            get { return new Uri("pack://application:,,,/Suite.Device.MiniDataLogger;component/Plugins/ChannelSetting/Assets/Icon.png", UriKind.Absolute); }
        }

        private MainWindow currentWindow;
        private Dispatcher currentWindowDispatcher;
        private object stateMonitor = new object();
        private bool isReady = true;

    }
}
