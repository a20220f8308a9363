using System.Windows;
using System.Windows.Controls;

namespace Suite.Device.MiniDataLogger.Plugins.ChannelSetting
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// InitializeComponent loads the XAML and must run before the window is used.
		/// </summary>
		public MainWindow()
		{
			InitializeComponent();
		}
	}
}
