using Suite.Device.Enums;
using Suite.Utilities;
using Suite.Utilities.ViewModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using log4net;
using static Suite.Device.MiniDataLogger.Device;

namespace Suite.Device.MiniDataLogger.Plugins.Clock
{
	/// <summary>
	/// Data model for modal dialog.
	/// </summary>
	public class ViewModel: INotifyPropertyChanged
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		//contructor
		public ViewModel(Device device,
						 System.Windows.Threading.Dispatcher mainDispatcher,
						 IDialogService dialogService)
		{
			DisconnectCommand = new RelayCommand(param => Disconnect());
			SetCommand = new RelayCommand(param => Set());
			SynchronizeCommand = new RelayCommand(param => Synchronize());
			UpdateNewDateTimeCommand = new RelayCommand(param => UpdateNewDateTime());
			CloseCommand = new RelayCommand(param => Close());
			// The editable time starts from SteadyClock, before the device has been read.
			NewDateTime = SteadyClock.Now;

			this.device = device;
			this.mainDispatcher = mainDispatcher;
			this.dialogService = dialogService;

			// stateMonitor must exist before StartTimer. The first tick fires at once and locks on
			// it.
			stateMonitor = new object();
			StartTimer();
		}

		//Dialog model state
		public bool? DialogResult
		{
			//false equals Cancel
			//true equals OK
			get;
			private set;
		} = null;

		//model state
		public DateTime NewDateTime { get; set; }
		public DateTime PendingDateTime { get; private set; }
		public DateTime CurrentDateTime { get; private set; }
		/// <summary>
		/// True while the device reports a pending time that differs from its current time, as read
		/// from the device reply.
		/// </summary>
		public bool HasPendingTime
		{
			get
			{
				return !PendingDateTime.Equals(CurrentDateTime);
			}
		}

		/// <summary>
		/// Disconnect button functions for plugins.
		/// </summary>
		public ICommand DisconnectCommand
		{
			get;
			private set;
		}


		public ICommand SetCommand
		{
			get;
			private set;
		}

		public ICommand SynchronizeCommand
		{
			get;
			private set;
		}

		public ICommand UpdateNewDateTimeCommand
		{
			get;
			private set;
		}

		/// <summary>
		/// This plugin-dialog close button state functions.
		/// </summary>
		public ICommand CloseCommand
		{
			get;
			private set;
		}


		#region Private stuff:
		private IDialogService dialogService;
		private System.Windows.Threading.Dispatcher mainDispatcher;
		private Object stateMonitor;				// Protects 'isConnected' and 'isUpdating' and all UI related members from multiple access
		private bool isConnected = false;			// Whether the device got disconnected, or not (changes with the 'Disconnect' button)
		private bool isUpdating = false;			// Whether there is a pending read or write request, or not
		private Device device;
		private System.Threading.Timer updateTimer;
		private int updateIdx;						// Number of timer ticks since the last time was set
		/// <summary>
		/// With one tick per second, the device is read on ticks 0, 10, 20 and so on, about every
		/// 10 s.
		/// </summary>
		private const int MANUAL_UPDATE_CYCLE = 10;	// Every n-th tick requests the time from the device

		/// <summary>
		/// Starts the timer that periodically polls the time of the device.
		/// </summary>
		private void StartTimer()
		{
			System.Threading.Timer timer = null;

			// Start timer, polling the device time
			try
			{
				isConnected = true;
				// A due time of 0 and a period of 1000 ms give a first tick right away on a pool
				// thread, then one every second.
				timer = new System.Threading.Timer(OnUpdateTimerTick, null, 0, 1000);
			}
			catch (Exception ex)
			{
				isConnected = false;
				throw;
			}

			updateTimer = timer;			
		}

		/// <summary>
		/// Marks the model as disconnected and stops polling the device.
		/// </summary>
		private void Disconnect()
		{
			lock(stateMonitor)
			{
				isConnected = false;
			}
			// Change(-1, -1) stops further ticks. A tick that is already running can still finish.
			if (updateTimer != null)
			{
				updateTimer.Change(-1, -1);
				updateTimer.Dispose();
				updateTimer = null;
			}
		}

		// Invoked every second - however can skip some ticks, if the previous async call did not complete yet
		private void OnUpdateTimerTick(object state)
		{
			RequestUpdateCurrent();
		}

		// Requests the current state from the device - asyncronously
		private void RequestUpdateCurrent()
		{
			bool doSelfUpdate;

			lock (stateMonitor)
			{
				// Only every MANUAL_UPDATE_CYCLE-th tick requests the time from the device. On each tick the
				// displayed times are advanced by one second on the UI thread, unless a successful read came in before
				bool requestUpdate = (this.updateIdx % ViewModel.MANUAL_UPDATE_CYCLE == 0);
				doSelfUpdate = true;
				// doSelfUpdate is captured by this lambda and by the read callback below. If a
				// read result is applied on the UI thread before this lambda runs, the one-second
				// advance is skipped.
				mainDispatcher.BeginInvoke(new Action(() =>
				{
					if(doSelfUpdate)
					{
						CurrentDateTime = CurrentDateTime.AddSeconds(1);
						PendingDateTime = PendingDateTime.AddSeconds(1);
						NotifyPropertyChanged("CurrentDateTime");
						NotifyPropertyChanged("PendingDateTime");
						NotifyPropertyChanged("HasPendingTime");
					}
				}));

				// isUpdating keeps at most one GetTime request outstanding. A request that falls
				// due while another is pending waits for the next multiple of MANUAL_UPDATE_CYCLE.
				if (requestUpdate && this.isConnected && !this.isUpdating)
				{
					this.device.GetTime((object o, DeviceTaskCompletionEventArgs<Tuple<DateTime, DateTime>> e) =>
					{
						lock (stateMonitor)
						{
							try
							{
								mainDispatcher.BeginInvoke(new Action(() =>
								{
									lock (stateMonitor)
									{
										try
										{
											// A result that arrives after Disconnect, or a null
											// Result, leaves the displayed times unchanged.
											if (this.isConnected && e.Result != null)
											{
												CurrentDateTime = e.Result.Item1;
												PendingDateTime = e.Result.Item2;
												NotifyPropertyChanged("CurrentDateTime");
												NotifyPropertyChanged("PendingDateTime");
												NotifyPropertyChanged("HasPendingTime");

												// Async update finally successfull - so no need for old school manual update
												doSelfUpdate = false;
											}
										}
										finally
										{
											// Cleared in finally, so an ignored or failed result
											// still lets the next request go out.
											this.isUpdating = false;
										}
									}
								}));
							}
							catch (Exception ex)
							{
								this.isUpdating = false;
								throw;
							}
						}
					});
					// Set while the lock is still held. The callback's UI lambda needs the same
					// lock, so it cannot clear the flag before this line runs.
					this.isUpdating = true;
				}

				// Counts every tick, including ticks that skipped the request.
				updateIdx++;
			}
		}

		private void Set()
		{
			// Drops milliseconds and the Kind, so only whole seconds are sent. For example,
			// 14:07:09.750 becomes 14:07:09.
			DateTime dt = new DateTime(NewDateTime.Year, NewDateTime.Month, NewDateTime.Day, NewDateTime.Hour, NewDateTime.Minute, NewDateTime.Second, DateTimeKind.Unspecified);

			DoSetTime(dt);
		}

		private void Synchronize()
		{
			// The PC's local time is sent as it is, milliseconds included.
			DateTime dt = System.DateTime.Now;
			DoSetTime(dt);
			NewDateTime = dt;
			NotifyPropertyChanged("NewDateTime");
		}

		private void UpdateNewDateTime()
		{
			NewDateTime = System.DateTime.Now;
			NotifyPropertyChanged("NewDateTime");
		}

		private void DoSetTime(DateTime value)
		{
			bool isSet;
			try
			{
				isSet = device.SetTime(value).Get();
			}
			catch (InvalidOperationException)
			{
				// Thrown when the device is no longer connected.
				isSet = false;
			}
			// A time the device did not take is reported, and the device is not read again.
			if (!isSet)
			{
				dialogService.ReportServiceError();
				return;
			}
			lock (stateMonitor)
			{
				// Resetting updateIdx to 0 makes the following call read the device at once, so
				// the new time shows without waiting a full cycle. The call also queues the usual
				// one-second advance. The lock is re-entrant for this thread.
				this.updateIdx = 0;
				RequestUpdateCurrent();
			}
		}

		private void Close()
		{
			Disconnect();
			DialogResult = true;
			NotifyPropertyChanged("DialogResult");
		}



		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event if needed.
		/// </summary>
		/// <param name="propertyName">(optional) The name of the property that changed.</param>
		private void NotifyPropertyChanged(String propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion
	}
}
