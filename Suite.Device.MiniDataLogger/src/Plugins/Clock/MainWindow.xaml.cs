using System.Windows;

namespace Suite.Device.MiniDataLogger.Plugins.Clock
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
