/*
 * Supplies the info dialog with read-only device details as display strings. Versions, connection
 * port and sampling rate are read from the device on each get, while state, power supply, battery
 * and storage come from a cached DeviceStateInfo snapshot. The constructor seeds that snapshot
 * from LastStateInfo and subscribes to StateInfoChanged. Each report is queued onto the UI
 * dispatcher, which swaps the snapshot and raises PropertyChanged for every name in STATE_PROPS.
 * Private ToString overloads turn enum values into text and throw on values they do not list.
 */
using Suite.Device.Enums;
using Suite.Utilities;
using Suite.Utilities.ViewModel;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using log4net;
using static Suite.Device.MiniDataLogger.Device;

namespace Suite.Device.MiniDataLogger.Plugins.Info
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
			CloseCommand = new RelayCommand(param => Close());
			this.device = device;
			this.mainDispatcher = mainDispatcher;
			this.dialogService = dialogService;
			// Each later state report replaces the snapshot taken on the next line, through
			// OnDeviceInfoChanged.
			device.StateInfoChanged += OnDeviceInfoChanged;
			// Seeds the snapshot so the state, supply and storage getters have an object to read
			// before the first report arrives, since they dereference it without a null check.
			this.lastDeviceStateInfo = device.LastStateInfo;
		}

		/// <summary>
		/// Null until Close sets it to true; nothing in this class sets false.
		/// </summary>
		public bool? DialogResult
		{
			get;
			private set;
		} = null;


		//model state
		public string FwVersion
		{
			get
			{
				// Read from the device on every get and absent from STATE_PROPS, so bindings are
				// not told when it changes.
				return this.device.Info.FwVersion.ToString();
			}
		}


		public string HwVersion
		{
			get
			{
				return this.device.Info.HwVersion.ToString();
			}
		}

		public string SampleState
		{
			get
			{
				// Read live from the device; any value other than the five cases in the matching
				// ToString overload throws InvalidOperationException.
				return ToString(this.device.SampleInfo.State);
			}
		}

		public string Port
		{
			get
			{
				return this.device.ConnectionPort;
			}
		}

		public string State
		{
			get
			{
				// From the snapshot: Idle, Started and NotReady become "Idle", "Logging" and "Not
				// ready".
				return ToString(this.lastDeviceStateInfo.CurrenState);
			}
		}

		public string SupplyType
		{
			get
			{
				return ToString(this.lastDeviceStateInfo.SupplyInfo.SupplyType);
			}
		}

		public string BatteryState
		{
			get
			{
				return ToString(this.lastDeviceStateInfo.SupplyInfo.BatteryState);
			}
		}

		public string BatteryLevel
		{
			get
			{
				// A level of 80 gives "80%".
				return string.Format("{0}%", this.lastDeviceStateInfo.SupplyInfo.BatteryLevel);
			}
		}

		public string StorageFree
		{
			get
			{
				// 512 free gives "512MB", with no space before the unit.
				return this.lastDeviceStateInfo.StorageInfo.FreeMB.ToString() + "MB";
			}
		}

		public string StorageTotal
		{
			get
			{
				return this.lastDeviceStateInfo.StorageInfo.TotalMB.ToString() + "MB";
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
		private Device device;
		private DeviceStateInfo lastDeviceStateInfo;
		/// <summary>
		/// Names raised after each state update; they must match the snapshot-backed property names
		/// exactly, because PropertyChanged identifies properties by string.
		/// </summary>
		private static readonly string[] STATE_PROPS = { "State", "SupplyType", "BatteryState", "BatteryLevel", "StorageFree", "StorageTotal" };

		/// <summary>
		/// The compiler picks the overload by the argument's enum type; each throws
		/// InvalidOperationException for a value without a case.
		/// </summary>
		private static string ToString(DeviceStateInfo.State state)
		{
			string r = null;

			switch (state)
			{
				case DeviceStateInfo.State.Idle:
					r = "Idle";
					break;

				case DeviceStateInfo.State.Started:
					r = "Logging";
					break;

				case DeviceStateInfo.State.NotReady:
					r = "Not ready";
					break;

				default:
					throw new InvalidOperationException("Unexpected enum value");
			}

			return r;
		}

		private static string ToString(SampleStateInfo.SampleState state)
		{
			string result = null;

			switch (state)
			{
				case SampleStateInfo.SampleState.VeryHigh:
					result = "Very High, 20Hz";
					break;

				case SampleStateInfo.SampleState.High:
					result = "High, 5 Hz";
					break;

				case SampleStateInfo.SampleState.Middel:
					result = "Middel, 1 hz";
					break;

				case SampleStateInfo.SampleState.Low:
					result = "Low, 10 second";
					break;

				case SampleStateInfo.SampleState.VeryLow:
					result = "Very low, 1 minut";
					break;

				default:
					throw new InvalidOperationException("Unexpected enum value");
			}

			return result;
		}

		private static string ToString(SupplyType supplyType)
		{
			string result = null;

			switch (supplyType)
			{
				case MiniDataLogger.SupplyType.NA:
					result = "N/A";
					break;
				case MiniDataLogger.SupplyType.Battery:
					result = " Battery";
					break;
				case MiniDataLogger.SupplyType.DC:
					result = "DC";
					break;
				default:
					throw new InvalidOperationException("Unexpected enum value");
			}

			return result;
		}

		private static string ToString(BatteryState supplyType)
		{
			string result = null;

			switch (supplyType)
			{
				case MiniDataLogger.BatteryState.NA:
					result = "N/A";
					break;
				case MiniDataLogger.BatteryState.OK:
					result = " OK";
					break;
				case MiniDataLogger.BatteryState.Critical:
					result = "Critical";
					break;
				case MiniDataLogger.BatteryState.Charging:
					result = "Charging";
					break;
				case MiniDataLogger.BatteryState.ChargingComplete:
					result = "Charging complete";
					break;
				case MiniDataLogger.BatteryState.Low:
					result = "Low";
					break;
				default:
					throw new InvalidOperationException("Unexpected enum value");
			}

			return result;
		}

		private void Close()
		{
			// Only sets DialogResult and raises its change; closing the window depends on whatever
			// listens for that change.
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
			// The null-conditional call reads the event once, so a handler removed on another
			// thread between the check and the call cannot cause a null reference.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		// Whenever the device reports new info, update the relevant members of this model.
		// Do that on the UI thread using syncronization
		private void OnDeviceInfoChanged(DeviceStateInfo stateInfo)
		{
			// BeginInvoke queues the update without waiting, so the thread raising
			// StateInfoChanged is not blocked by the UI.
			mainDispatcher.BeginInvoke(new Action(() =>
			{
				// The snapshot is replaced only on the UI thread, where bindings also call the
				// getters, so a getter never sees it change partway through.
				lastDeviceStateInfo = stateInfo;

				foreach (string prop in STATE_PROPS)
				{
					// One notification per name, so each state report raises six events.
					NotifyPropertyChanged(prop);
				}
			}));

		}

		#endregion
	}
}
