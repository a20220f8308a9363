/*
 * Reports a failed call to the remote service with a message box that blocks until dismissed.
 */
using System.Windows;

namespace Suite.Device.MiniDataLogger.Plugins.Info
{
    class DialogService : IDialogService
    {
        public void ReportServiceError()
        {
            MessageBox.Show("Unable to communicate with remote service");
        }
    }
}
