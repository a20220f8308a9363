using System.Windows;
using System.Windows.Controls;

namespace Suite.Device.MiniDataLogger.Plugins.DeviceSetting
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : System.Windows.Window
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
