using Telerik.Windows.Controls;

namespace Suite.Module.Export.Views
{
	/// <summary>
	/// Interaction logic for ExportOptionWindow.xaml
	/// </summary>
	public partial class ExportOptionWindow : RadWindow
	{
		/// <summary>
		/// Loads the XAML, which binds the attached DialogResult so the view model can close this
		/// window.
		/// </summary>
		public ExportOptionWindow()
		{
			InitializeComponent();
		}
	}
}
