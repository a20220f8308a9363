using System.Windows.Controls;

namespace Suite.Module.Camera.Views
{
    /// <summary>
    /// The annotation settings of stored snapshots: their export name and description.
    /// </summary>
    public partial class CameraSettingsView : UserControl
    {
        public CameraSettingsView()
        {
            InitializeComponent();
        }
    }
}
