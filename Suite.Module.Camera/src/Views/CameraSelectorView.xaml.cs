/*
 * Code-behind for the camera selection dialog, working like the export view. Grid deletions are
 * cancelled, and the first selected row becomes the SelectedItem of the CameraSelectorViewModel
 * set as DataContext.
 */
using System.Linq;
using System.Windows;
using Suite.Module.Camera.Services;
using Suite.Module.Camera.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Telerik.Windows.Controls;
using Microsoft.Xaml.Behaviors;
using IContainer = Ninject.IKernel;

namespace Suite.Module.Camera.Views
{
    /// <summary>
    /// Interaction logic for CameraSelectorView.xaml
    /// </summary>
    public partial class CameraSelectorView : RadWindow
    {
        public CameraSelectorView() => InitializeComponent();

        private void CameraGrid_Deleting(object sender, GridViewDeletingEventArgs e)
        {
            e.Cancel = true;
        }

        private void CameraGrid_SelectedCellsChanged(object sender, Telerik.Windows.Controls.GridView.GridViewSelectedCellsChangedEventArgs e)
        {
            // With nothing selected the handler returns, so the view model keeps its previous
            // selection; when several rows are selected, only the first is passed on.
            if (imageGrid.SelectedItems.Count < 1) return;

            var context = (CameraSelectorViewModel)DataContext;
            context.SelectedItem = (CameraSelectItemViewModel)imageGrid.SelectedItems[0];
        }

        public void DummyCodeDontUse()
        {
            void Branch(System.Type _) { }
            Branch(typeof(Behavior));
        }
    }
}
