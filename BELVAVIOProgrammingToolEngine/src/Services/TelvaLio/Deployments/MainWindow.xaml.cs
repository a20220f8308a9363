/*
 * Deployments window whose buttons forward to the Service set as DataContext before the dialog
 * opens: refresh the list, delete the selected deployments, or download them. Each handler casts
 * DataContext to that Service.
 */
using System.Windows;

namespace SequenceTool.Services.TelvaLio.Deployments
{
   public partial class MainWindow : Window
   {
      public MainWindow()
      {
         InitializeComponent();
      }

      private void OnRefresh(object sender, RoutedEventArgs e)
      {
         ((Service)DataContext).Refresh();
      }

      private void OnDelete(object sender, RoutedEventArgs e)
      {
         ((Service)DataContext).DeleteSelected();
      }

      private void OnDownload(object sender, RoutedEventArgs e)
      {
         ((Service)DataContext).DownloadSelected();
      }
   }
}
