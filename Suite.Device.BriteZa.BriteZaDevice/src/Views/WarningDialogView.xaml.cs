using System.Windows;

namespace Suite.Device.BriteZa.BriteZaDevice.Views
{
    /// <summary>
    /// The firmware warning; its DataContext is the FirmwareWarningDialogViewModel declared in XAML.
    /// </summary>
    public partial class WarningDialogView : Window
    {
        public WarningDialogView()
        {
            InitializeComponent();
        }
    }
}
