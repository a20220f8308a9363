/*
 * Backs the firmware warning dialog. The OK button's command raises CloseWindow, which the
 * dialog's creator handles by closing the view.
 */
using System;
using System.Windows.Input;

using Telerik.Windows.Controls;

using Suite.Utilities.ViewModel;

namespace Suite.Device.Motor.ViewModels
{
    public class MotorWarningDialogViewModel : ViewModelBase
    {
        public ICommand ReadMoreCommand { get; set; }
        public ICommand OkCommand { get; set; }

        public ICommand NewerShowAgainCommand { get; set; }


        public MotorWarningDialogViewModel()
        {
            OkCommand = new RelayCommand(param => OkClick());
        }

        private void OkClick()
        {
            if (CloseWindow != null)
            {
                // Raised with null EventArgs; nothing happens if no one has subscribed.
                CloseWindow(this, null);
            }
        }
        public event EventHandler CloseWindow;
    }
}
