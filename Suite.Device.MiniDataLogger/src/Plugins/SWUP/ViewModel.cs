/*
 * View model for the update window. It shows the device name and firmware version, lets the user
 * pick an update file, and signals closing through DialogResult. The commands are RelayCommands
 * wired to private methods, and changes go out through PropertyChanged so bindings refresh.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Suite.Foundation;
using Suite.Utilities.ViewModel;

namespace Suite.Device.MiniDataLogger.Plugins.SWUP
{
    public class ViewModel : INotifyPropertyChanged
    {
        private Device device;
        private Dispatcher mainDispatcher;
        private IDialogService dialogService;

        public ViewModel(Device device, Dispatcher mainDispatcher, IDialogService dialogService)
        {
            this.device = device;
            this.mainDispatcher = mainDispatcher;
            this.dialogService = dialogService;

            DisconnectCommand = new RelayCommand((object param) => { Disconnect(); });
            BrowseCommand = new RelayCommand((object param) => { Browse(); });
            CloseCommand = new RelayCommand((object param) => { Close(); });
        }

        public string InstrumentName
        {
            get
            {
                return device.Name;
            }
        }

        public string CurrentVersion
        {
            get
            {
                return device.Info.FwVersion.ToString();
            }
        }

        /// <summary>
        /// The setter raises no notification; only Browse announces a new path.
        /// </summary>
        public string UpdateFilePath { get; set; }

        public Nullable<bool> DialogResult { get; private set; }

        #region Commands
        public ICommand DisconnectCommand { get; private set; }
        public ICommand BrowseCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }
        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private void Disconnect()
        {

        }

        private void Browse()
        {
            // A cancelled prompt returns null and leaves the previous path in place.
            string path = dialogService.PromptForUpdateFilePath();
            if (path != null)
            {
                UpdateFilePath = path;
                NotifyPropertyChanged("UpdateFilePath");
            }
        }

        private void Close()
        {
            // Always true, so this view model never reports a close with false.
            DialogResult = true;
            NotifyPropertyChanged("DialogResult");
        }

    }
}
