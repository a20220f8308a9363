/*
 * Code-behind for the export dialog: it blocks row deletion in the image grid and passes the first
 * selected row to the CameraImageExportViewModel held as DataContext.
 */
using System.Windows;
using Suite.Module.Camera.ViewModels;
using Telerik.Windows.Controls;
using IContainer = Ninject.IKernel;

namespace Suite.Module.Camera.Views
{
    /// <summary>
    /// Interaction logic for CameraImageExportView.xaml
    /// </summary>
    public partial class CameraImageExportView : RadWindow
    {
        public CameraImageExportView() => InitializeComponent();

        private void ImageGrid_Deleting(object sender, GridViewDeletingEventArgs e)
        {
            // Cancelling every delete request keeps rows from being removed through the grid.
            e.Cancel = true;
        }

        private void ImageGrid_SelectedCellsChanged(object sender, Telerik.Windows.Controls.GridView.GridViewSelectedCellsChangedEventArgs e)
        {
            if (imageGrid.SelectedItems.Count < 1) return;

            var context = (CameraImageExportViewModel)DataContext;
            context.SelectedItem = (CameraImageExportItemViewModel)imageGrid.SelectedItems[0];
        }
    }
}
