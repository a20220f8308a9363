/*
 * Code-behind for the channel settings window, whose constructor loads its XAML layout; Plugin
 * supplies a ViewModel as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace Suite.Device.QuavaRix.Plugins.ChannelSetting
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
