/*
 * Shows the software update window modally for a connected Device. A lock on stateMonitor guards
 * the ready flag, the open window and that window's dispatcher, because HandleDisconnect can run
 * while Activate is blocked in ShowDialog. After a disconnect the plugin stays not ready, so every
 * later Activate returns false.
 */
using System;
using System.Diagnostics;
using Suite.Device.MiniDataLogger;
using Suite.Device.Plugins;
using ActivationContext = Suite.Device.Plugins.ActivationContext;

namespace Suite.Device.MiniDataLogger.Plugins.SWUP
{
    class Plugin : IPlugin
    {
        private object stateMonitor  = new object();
        private bool isReady = true;
        private MainWindow currentWindow;

        private System.Windows.Threading.Dispatcher currentWindowDispatcher;

        public void HandleDisconnect()
        {
            lock (stateMonitor)
            {
                if(currentWindow != null)
                {
                    Trace.Assert(currentWindowDispatcher != null);
                    var windowToClose = currentWindow;
                    // Closing goes through the window's own dispatcher because a WPF window may be
                    // touched only on the thread that created it. The local copy keeps the lambda
                    // from reading currentWindow after Activate's finally has cleared it.
                    currentWindowDispatcher.BeginInvoke((Action)(() => { windowToClose.Close(); }));
                }

                isReady = false;
            }
        }

        /// <summary>
        /// Returns false without showing anything after a disconnect or while a window is already
        /// open. Throws ArgumentException when the context holds a device that is not this
        /// assembly's Device type.
        /// </summary>
        public bool Activate(ActivationContext context)
        {
            bool activated = false;
            lock(stateMonitor)
            {
                if(isReady == true && currentWindow == null)
                {
                    Device device = context.Device as Device;
                    if(device == null)
                    {
                        throw new ArgumentException("Unexpected device type");
                    }

                    var currDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    var mainViewWindow = new MainWindow();
                    var mainViewModel = new ViewModel(device, currDispatcher, new DialogService());
                    mainViewWindow.DataContext = mainViewModel;

                    currentWindow = mainViewWindow;
                    currentWindowDispatcher = currDispatcher;

                    activated = true;
                }
            }

            if(activated)
            {
                try
                {
                    // ShowDialog blocks until the window closes, so it runs outside the lock;
                    // holding the lock here would stall HandleDisconnect.
                    currentWindow.ShowDialog();
                }
                finally
                {
                    // State is cleared even when the window throws, so the next Activate can open
                    // a new window.
                    lock (stateMonitor)
                    {
                        currentWindow = null;
                        currentWindowDispatcher = null;
                    }
                }
            }

            return activated;
        }

        /// <summary>
        /// Returns DESCRIPTION; TITLE holds the same text.
        /// </summary>
        public string Title
        {
            get
            {
                return Constants.DESCRIPTION;
            }
        }

        public Uri IconUri
        {
            get
            {
                return new Uri("pack://application:,,,/Suite.Device.MiniDataLogger;component/Plugins/SWUP/Assets/Icon.png");
            }
        }
    }
}
