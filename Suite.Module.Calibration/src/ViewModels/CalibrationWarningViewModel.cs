using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Calibration.ViewModels
{
    /// <summary>
    /// Backs the calibration warning dialog; OK and Cancel only raise events, so the view that
    /// subscribes decides how the window closes.
    /// </summary>
    public class CalibrationWarningViewModel : ViewModelBase
    {

        #region Private Variables

        private bool displayCalibrationUnitWarning;
        #endregion
        #region ctor
        public CalibrationWarningViewModel()
        {
            // Both commands ignore their parameter and are created once here, so bindings see them
            // before any setter replaces them.
            OkCommand = new RelayCommand(param => OkClick());
            CancelCommand = new RelayCommand(param => CancelClick());
        }
        #endregion

        /// <summary>
        /// Flag for whether the calibration unit warning should be displayed.
        /// </summary>
        public bool DisplayCalibrationUnitWarning
        {
            get { return displayCalibrationUnitWarning; }
            set
            {
                displayCalibrationUnitWarning = value;
                // Raised on every set, even when the value is unchanged.
                OnPropertyChanged(() => DisplayCalibrationUnitWarning);
            }
        }

        /// <summary>
        /// Raised to close the window
        /// </summary>
        public event EventHandler CancelWindow;

        /// <summary>
        /// Raised to close the window
        /// </summary>
        public event EventHandler CloseWindow;

        /// <summary>
        /// Command bound to the OK button
        /// </summary>
        public ICommand OkCommand { get; set; }
        
        /// <summary>
        /// Command bound to the Cancel button
        /// </summary>
        public ICommand CancelCommand { get; set; }


        /// <summary>
        /// Invokes the CancelWindow EventHandler to close the window
        /// </summary>
        private void CancelClick()
        {
            // With no subscriber, pressing Cancel does nothing and the dialog stays open.
            if (CancelWindow != null)
            {
                // Passes null rather than EventArgs.Empty, so handlers must not read the
                // arguments.
                CancelWindow(this, null);
            }
        }

        /// <summary>
        /// Invokes the CloseWindow EventHandler to close the window
        /// </summary>
        private void OkClick()
        {
            // Same null guard as Cancel; OK raises CloseWindow, not CancelWindow, so the view can
            // tell the two apart.
            if (CloseWindow != null)
                CloseWindow(this, null);
        }
    }
}
