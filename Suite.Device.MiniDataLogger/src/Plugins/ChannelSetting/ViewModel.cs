/*
 * Backs a dialog that edits one channel's polarization voltage and STOX settings on a device. The
 * constructor reads the current values from the device, blocking on each request, and raises
 * change notifications for them. SetCommand writes the edited values back, also blocking, and
 * CloseCommand sets DialogResult to true for the bound view.
 */
using Suite.Utilities;
using Suite.Utilities.ViewModel;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using log4net;
using System.Reflection;
using System.Windows.Input;

namespace Suite.Device.MiniDataLogger.Plugins.ChannelSetting
{
    public class ViewModel : INotifyPropertyChanged
    {
        private IDialogService dialogService;
        private Dispatcher mainDispatcher;
        private object stateMonitor;
        private bool isConnected;

        private Device device;
        private int channelNumber;


        public ViewModel(Device device, int channelNumber, Dispatcher mainDispatcher, IDialogService dialogService)
        {
            this.device = device;
            this.channelNumber = channelNumber;
            this.mainDispatcher = mainDispatcher;
            this.dialogService = dialogService;

            SetCommand = new RelayCommand(param => Set());
            CloseCommand = new RelayCommand(param => Close());

            stoxEnabled = false;
            ReadChannelSettings();
            // stateMonitor is created only after the settings are read, so nothing that locks on
            // it may run from within ReadChannelSettings.
            stateMonitor = new object();
        }

        public void ReadChannelSettings()
        {
            // Polarization is taken from Item2 of the reply and falls back to 0 when the reply or
            // the value is null.
            int? polarizationNullable = device.GetPolVoltage(channelNumber).Get()?.Item2;
            Polarization = polarizationNullable != null ? (int)polarizationNullable : 0;
            Tuple<bool, int, int> stoxTuple = device.GetStox(channelNumber).Get();
            // Without a STOX reply, the previous STOX values are kept.
            if(stoxTuple != null)
            {
                STOXenabled = stoxTuple.Item1;
                STOXonTime = stoxTuple.Item2;
                STOXoffTime = stoxTuple.Item3;
            }

            // Polarization and the STOX times are plain auto-properties that raise nothing
            // themselves, so their changes are announced here by hand.
            NotifyPropertyChanged("Polarization");
            NotifyPropertyChanged("STOXenabled");
            NotifyPropertyChanged("STOXonTime");
            NotifyPropertyChanged("STOXoffTime");
        }

        public bool? DialogResult { get; private set; }
        public int Polarization { get; set; }

        private bool stoxEnabled;
        public bool STOXenabled
        {
            get { return stoxEnabled; }
            set
            {
                stoxEnabled = value;
                NotifyPropertyChanged("STOXenabled");
            }
        }
        public int STOXonTime { get; set; }
        public int STOXoffTime { get; set; }


        public ICommand DisconnectCommand { get; private set; }
        public ICommand SetCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private void Disconnect()
        {
            lock (stateMonitor)
            {
                isConnected = false;
            }
        }

        private void Set()
        {
            // STOX is written before polarization, and each call blocks the caller's thread until
            // the device answers.
            device.SetStox(channelNumber, STOXenabled, STOXonTime, STOXoffTime).Get();
            device.SetPolVoltage(channelNumber, Polarization).Get();
        }

        private void Close()
        {
            // A view bound to DialogResult learns of the change only through the notification
            // below.
            DialogResult = true;
            NotifyPropertyChanged("DialogResult");
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
