/*
 * Clock window whose buttons call the Service set as its DataContext: one rereads the target's
 * time, the other sets it to this computer's time.
 */
using System.Windows;

namespace SequenceTool.Services.TelvaLio.Clock
{
   public partial class MainWindow : Window
   {
      public MainWindow()
      {
         InitializeComponent();
      }

      private void OnRead(object sender, RoutedEventArgs e)
      {
         ((Service)DataContext).Refresh();
      }

      private void OnSet(object sender, RoutedEventArgs e)
      {
         ((Service)DataContext).SetToLocalTime();
      }
   }
}
