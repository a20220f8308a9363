/*
 * Code-behind for the update window; its behavior comes from the ViewModel bound as its
 * DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Device.MiniDataLogger.Plugins.SWUP
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
   }
}
