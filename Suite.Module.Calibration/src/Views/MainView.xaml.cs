using System.Windows.Controls;

namespace Suite.Module.Calibration.Views
{
    /// <summary>
    /// The calibration module: one calibration view for each sensor of the experiment, with its
    /// CalibrationViewModel.
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainView()
        {
            InitializeComponent();
        }
    }
}
