/*
 * Code-behind for the experiment settings view that removes the motor scan area when the product
 * is not licensed.
 */
using System.Windows.Controls;
using Suite.Foundation;

namespace Suite.Module.Common.Views
{
    public partial class ExperimentSettingsView
    {
        public ExperimentSettingsView()
        {
            InitializeComponent();
            
            // Disable Motorscanning area if product is not licensed
            if (!License.IsProductLicenced)
            {
                motorScan.Visibility = System.Windows.Visibility.Collapsed;
                // Zeroing the row height also removes the space the grid row would otherwise keep.
                motorScanRow.Height = new System.Windows.GridLength(0);
            }
        }
    }
}
