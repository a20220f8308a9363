using System.Windows.Controls;

namespace Suite.Module.Calibration.Views
{
    /// <summary>  
    /// Interaction logic for SensorTemplate.xaml  
    /// </summary>  
    public partial class SensorTemplate : UserControl
    {
        /// <summary>  
        /// Initializes a new instance of the <see cref="SensorTemplate"/> class.  
        /// </summary>  
        public SensorTemplate()
        {
            InitializeComponent();

            // Runs once at construction, so a mode change afterwards does not show or hide the
            // reading again.
            if (ApplicationContext.Holder.Get().Mode == ApplicationContext.Mode.Lite)
            {
                // Collapsed rather than Hidden, so the reading also gives up its layout space.
                this.SensorValueControl.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
