namespace Suite.Application.Common {
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App {
	}
}
