using Suite.Device.Enums;
using Suite.Utilities;
using Suite.Utilities.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using log4net;
using static Suite.Device.MiniDataLogger.Device;
using System.Windows.Threading;

namespace Suite.Device.MiniDataLogger.Plugins.DeviceSetting
{
	/// <summary>
	/// Data model for modal dialog.
	/// </summary>
	public class ViewModel: INotifyPropertyChanged
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		
		public ObservableCollection<string> SamplingRates
		{
			get;
			private set;
		}

		//contructor
		public ViewModel(Device device,
						 System.Windows.Threading.Dispatcher mainDispatcher,
						 IDialogService dialogService)
		{
			SetCommand = new RelayCommand(param => Set());
			CloseCommand = new RelayCommand(param => Close());
			this.device = device;
			this.mainDispatcher = mainDispatcher;
			this.dialogService = dialogService;
			this.SamplingRates = new ObservableCollection<string>();
			// Offers every SampleState name except NA, High and VeryHigh. The names are kept as
			// strings and parsed back in SamplingRateSelected.
			Array values = typeof(SampleStateInfo.SampleState).GetEnumNames();
			foreach(string name in values)
			{
				if (name == "NA" || name == "High" || name == "VeryHigh")
				{
					continue;
				}
				SamplingRates.Add(name);
			}
			// This runs before stateMonitor is assigned, so nothing it calls may lock on
			// stateMonitor.
			ReadDeviceSettings();
			stateMonitor = new Object();
		}

		public void ReadDeviceSettings()
		{
			// Item1 of the device reply holds the current sample state.
			SampleStateInfo sampleStateInfo = device.GetSampleStateInfo().Get().Item1;
			// Assigning through the setter parses the name back and stores it in
			// samplingRateSelected.
			SamplingRateSelected = sampleStateInfo.State.ToString();
			NotifyPropertyChanged("SamplingRateSelected");
		}

		//Dialog model state
		public bool? DialogResult
		{
			//false equals Cancel
			//true equals OK
			get;
			private set;
		} = null;

		public string SamplingRateSelected
		{
			get
			{
				return samplingRateSelected.State.ToString();
			}
			set
			{
				// Enum.Parse is case-sensitive here and throws ArgumentException for a name that
				// is not in SampleState.
				SampleStateInfo.SampleState state = (SampleStateInfo.SampleState)Enum.Parse(typeof(SampleStateInfo.SampleState), value);
				// Only State changes here. Set sends the other fields of samplingRateSelected as
				// they were read.
				samplingRateSelected.State = state;
				NotifyPropertyChanged("SamplingRateSelected");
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
		private bool isConnected = false;					// Whether the device got disconnected, or not (changes with the 'Disconnect' button)
		private object stateMonitor;
		private SampleStateInfo samplingRateSelected;

		/// <summary>
		/// Marks the model as disconnected.
		/// </summary>
		private void Disconnect()
		{
			lock (stateMonitor)
			{
				isConnected = false;
			}
		}

		private void Set()
		{
			// Sends the whole selected SampleStateInfo to the device from the calling thread.
			device.SetSampleStateInfo(samplingRateSelected).Get();
		}


		private void Close()
		{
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
