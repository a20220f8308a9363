using System.Windows.Controls;

namespace Suite.Module.BriteZa.Dashboard.Views
{
    /// <summary>
    /// The amplifier channels of the dashboard, with their DeviceViewModel.
    /// </summary>
    public partial class DeviceView : UserControl
    {
        public DeviceView()
        {
            InitializeComponent();
        }
    }
}
