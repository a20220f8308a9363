/*
 * Declares the contract for a view model that wraps one ICalibration, with selection flags, a
 * number, a comment, and an event for asking that this calibration be selected.
 */
using Suite.Device;

namespace Suite.Module.Calibration.ViewModels.DataViewModels
{
    public delegate void ConfirmCalibrationSelectionHandler(object sender, ConfirmCalibrationSelectionEventArgs args);

    public interface ICalibrationDataViewModel
    {
        ICalibration Calibration { get; set; }
        bool WarnAboutSelection { get; set; }
        bool IsSelected { get; set; }
        int CalibrationNumber { get; set; }
        /// <summary>
        /// Time has only a getter, unlike the other properties.
        /// </summary>
        string Time { get; }
        string Comment { get; set; }
        event ConfirmCalibrationSelectionHandler RequestSelectionOfThisCalibration;
        void UpdateSelection();
    }
}
