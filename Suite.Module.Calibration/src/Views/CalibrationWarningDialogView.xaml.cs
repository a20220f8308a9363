using Telerik.Windows.Controls;

namespace Suite.Module.Calibration.Views
{
    /// <summary>
    /// Asks before a stored calibration is used, with its CalibrationWarningViewModel.
    /// </summary>
    public partial class CalibrationWarningDialogView : RadWindow
    {
        public CalibrationWarningDialogView()
        {
            InitializeComponent();
        }
    }
}
