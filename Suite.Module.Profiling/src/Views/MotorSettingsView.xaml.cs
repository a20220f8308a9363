using System.Windows.Controls;

namespace Suite.Module.Profiling.Views
{
    /// <summary>
    /// How the motors take part in a profiling run (MotorSettingsViewModel).
    /// </summary>
    public partial class MotorSettingsView : UserControl
    {
        public MotorSettingsView()
        {
            InitializeComponent();
        }
    }
}
