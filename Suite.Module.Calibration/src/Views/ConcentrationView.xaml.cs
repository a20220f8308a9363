using System.Windows.Controls;

namespace Suite.Module.Calibration.Views
{
    /// <summary>
    /// The concentration table of a gas sensor's calibration, with its ConcentrationViewModel.
    /// </summary>
    public partial class ConcentrationView : UserControl
    {
        public ConcentrationView()
        {
            InitializeComponent();
        }
    }
}
