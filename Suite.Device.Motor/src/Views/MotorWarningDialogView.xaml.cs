/*
 * Code-behind for the firmware warning RadWindow; all it does is load its XAML.
 */
using Telerik.Windows.Controls;

namespace Suite.Device.Motor.Views
{
    public partial class MotorWarningDialogView : RadWindow
    {
        public MotorWarningDialogView()
        {
            InitializeComponent();
        }
    }
}
