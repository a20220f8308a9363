/*
 * Backs a dialog that shows a list of text lines and closes on OK. The view binds to
 * AffectedDevicesTextList and OkCommand, and the window must subscribe to CloseWindow itself,
 * since the view model only raises it with null event args.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Suite.Utilities.ViewModel;

namespace Suite.Device.BriteZa.BriteZaDevice.ViewModels
{
    /// <summary>
    /// Lists the amplifiers whose firmware is older than the suite expects; OK raises CloseWindow.
    /// </summary>
    public class FirmwareWarningDialogViewModel : ViewModelBase
    {
        private List<string> affectedDevicesTextList = new List<string>();

        public FirmwareWarningDialogViewModel()
        {
            OkCommand = new RelayCommand(param => CloseWindow?.Invoke(this, null));
        }

        public ICommand OkCommand { get; }

        public List<string> AffectedDevicesTextList
        {
            get { return affectedDevicesTextList; }
            set
            {
                // Only replacing the whole list raises the change notification; adding items to
                // the current list does not.
                affectedDevicesTextList = value;
                OnPropertyChanged(() => AffectedDevicesTextList);
            }
        }

        public event EventHandler CloseWindow;
    }
}
