using Suite.Device.Enums;
using Suite.Device.Plugins;
using ActivationContext = Suite.Device.Plugins.ActivationContext;
using System;
using System.Diagnostics;
using System.Windows;
using static Suite.Device.MiniDataLogger.Device;

namespace Suite.Device.MiniDataLogger.Plugins.Info
{
	/// <summary>
	/// Plugin that shows the logger's info dialog. At most one window is open at a time, and none
	/// opens after a disconnect.
	/// </summary>
	class Plugin : IPlugin
	{
		/// <summary>
		///  The window displaying the plugins's UI, held as its DispatcherObject so that the plugin
		///  (and the device holding it) loads where the WPF window classes are missing, as under Mono
		/// </summary>
		private System.Windows.Threading.DispatcherObject currentWindow = null;

		/// <summary>
		/// A  dispatcher for the current window. Used for UI thread switches
		/// </summary>
		private System.Windows.Threading.Dispatcher currentWindowDispatcher = null;

		/// <summary>
		/// Signals that the associated device got disconnected. Causes the plugin to close any 'currentWindow'
		/// and not allow for further activations
		/// </summary>
		public void HandleDisconnect()
		{
			lock (stateMonitor)
			{
				if (currentWindow != null)
				{
					Trace.Assert(currentWindowDispatcher != null);

					// Dare to use Dispatcher.Invoke() here? Problem is, if the dialog is currently running
					// (due to some other persons UI dispatcher fumbling), we are deadlocked.
					// Tough call - which one is better? freezing up entirely vs having this stuff still going on?
					var window = currentWindow;
					currentWindowDispatcher.BeginInvoke(new Action(() => ((Window)window).Close()));
				}
				// This is set even when no window is open, so every later Activate returns false.
				isReady = false;
			}
		}

		/// <summary>
		/// Activates the plugins. Invoked from an arbitrary worker thread - so it better not interfere with the main window.
		/// Typically, this needs to start a new thread to display a modal/modeless window rather than a window and callerForm.
		/// For the sake of 'at most one plugin is active per device' requirement, this method must return true if and only if
		/// it did successfully activate. Note: you may display a modal dialog and simultaneously must return true right away, as
		/// long as you had show it synchronously (that is, the method must not return before the dialog is actually closed).
		/// </summary>
		/// <param name="context">In case this is a sensor plugin - the sensor we are activated for</param>
		/// <returns></returns>
		public bool Activate(ActivationContext context)
		{
			bool result = false;

			// The window and its dispatcher are stored together under the lock. A concurrent
			// Activate or HandleDisconnect then sees either no window or a complete pair.
			lock (stateMonitor)
			{
				if (isReady && currentWindow == null)
				{
					Device device = context.Device as Device;
					if (device == null)
					{
						throw new ArgumentException("Unexpected device type");
					}

					// The window belongs to the calling thread's dispatcher. HandleDisconnect
					// posts Close through this same dispatcher.
					System.Windows.Threading.Dispatcher currentDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

					//Create dialog and dialogmodel and connect model to dialog-datacontext.
					MainWindow wnd = new MainWindow();
					ViewModel worker = new ViewModel(device, currentDispatcher, new DialogService());
					wnd.DataContext = worker;

					currentWindow = wnd;
					currentWindowDispatcher = currentDispatcher;
					result = true;
				}
			}

			// ShowDialog runs outside the lock, so HandleDisconnect can take the lock while the
			// dialog is open.
			if (result)
			{
				try
				{
					((Window)currentWindow).ShowDialog();
				}
				finally
				{
					// This reset also runs if ShowDialog throws. Without it the plugin could never
					// be activated again.
					lock (stateMonitor)
					{
						currentWindow = null;
						currentWindowDispatcher = null;
					}
				}
			}

			// Returns true only after a dialog was shown and closed. Returns false when
			// disconnected or when a window is already open.
			return result;
		}

		/// <summary>
		/// The name to display this plugin under. Suggested: Your own (company) name
		/// </summary>
		public string Title
		{
			get
			{
				return Constants.DESCRIPTION;
			}
		}


		/// <summary>
		/// An icon uri that points to an icon to be used within the plugin menu.
		/// </summary>
		public Uri IconUri
		{
			get
			{
				return new Uri("pack://application:,,,/Suite.Device.MiniDataLogger;component/Plugins/Info/Assets/Icon.png", UriKind.Absolute);
			}
		}

		private object stateMonitor = new object();			// A monitor for (this.currentWindow, isReady), which can be accessed by different threads
		private bool isReady = true;						// Whether the plugin was not disconnected. Once this becomes false, it remains so for ever

	}

}
