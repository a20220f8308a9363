/*
 * Code-behind for the rate settings view. Its Deleting handler cancels every grid delete request,
 * so chamber rows cannot be removed through the grid's own delete action.
 */
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Suite.Module.ExperimentSettings.Views
{
    /// <summary>
    /// Interaction logic for RateExperimentSettings.xaml
    /// </summary>
    public partial class RateExperimentSettings : UserControl
    {
        public RateExperimentSettings()
        {
            this.InitializeComponent();
        }

        private void ChamberSettings_OnDeleting(object sender, GridViewDeletingEventArgs e)
        {
            e.Cancel = true;
        }
    }
}
