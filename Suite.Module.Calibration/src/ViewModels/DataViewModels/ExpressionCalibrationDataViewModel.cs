/*
 * Shows one expression calibration as a selectable row. Also defines the event args that every
 * calibration row uses to let a subscriber veto selection. Setting IsSelected to true asks the
 * subscriber through RequestSelectionOfThisCalibration, and a subscriber that calls Abort keeps
 * the row unselected.
 */
using System;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.Helpers;

namespace Suite.Module.Calibration.ViewModels.DataViewModels
{
    public class ExpressionCalibrationDataViewModel : ViewModelBase, ICalibrationDataViewModel
    {
        public ExpressionCalibrationDataViewModel(ExpressionCalibrationS calibration, int calibrationNumber)
        {
            Calibration = calibration;
            CalibrationNumber = calibrationNumber;
            WarnAboutSelection = true;
        }

        public void UpdateSelection()
        {
            OnPropertyChanged(() => IsSelected);
        }

        private bool _isSelected;
        public event ConfirmCalibrationSelectionHandler RequestSelectionOfThisCalibration;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value)
                {                    
                    var args = new ConfirmCalibrationSelectionEventArgs();
                    RequestSelectionOfThisCalibration?.Invoke(this, args);
                    _isSelected = args.IsAborted ? false : value;
                }
                else
                {
                    _isSelected = value;
                }
                // Raised even after an abort, so bound controls revert to the stored value.
                OnPropertyChanged(() => IsSelected);
            }
        }
        /// <summary>
        /// Uses an as-cast: a Calibration of another type yields null, and reading Expression then
        /// throws NullReferenceException.
        /// </summary>
        public string CalibrationExpression => (Calibration as ExpressionCalibrationS).Expression;

        public string Time => Calibration.TimeCreated.ToString("dd-MM-yyyy HH:mm:ss");

        public string Comment
        {
            get => Calibration.Comment;
            set => Calibration.Comment = value;
        }

        public ICalibration Calibration { get; set; }
        public bool WarnAboutSelection { get; set; }
        public int CalibrationNumber { get; set; }
    }

    /// <summary>
    /// A fresh instance is made for each selection attempt, since IsAborted can only go from false
    /// to true.
    /// </summary>
    public class ConfirmCalibrationSelectionEventArgs : EventArgs
    {
        public bool IsAborted { get; private set; }
        public void Abort()
        {
            IsAborted = true;
        }
    }
}
