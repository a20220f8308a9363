/*
 * Opens the export options as a modal, topmost window centred on its owner. Its DataContext is a
 * new ExportOptionViewModel wrapping the given model.
 */
using Suite.Module.Export.Models;
using Suite.Module.Export.ViewModels;

namespace Suite.Module.Export.Views
{
	public class ExportHelper
	{
		public static void ShowExportDialog(AExportModel model)
		{
			var viewModel = new ExportOptionViewModel(model);
			var window = new ExportOptionWindow
			{
				DataContext = viewModel,
				WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
				IsTopmost = true
			};
			window.ShowDialog();
		}
	}
}
