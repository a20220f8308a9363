/*
 * The clock view model calls this when the device does not take a new time.
 */
using System.Windows;

namespace Suite.Device.MiniDataLogger.Plugins.Clock
{
	class DialogService : IDialogService
	{
		public void ReportServiceError()
		{
			MessageBox.Show("Unable to communicate with remote service");
		}
	}
}
