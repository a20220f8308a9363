using System.Windows;


namespace Suite.Device.QuavaRix.Plugins.ChannelSetting
{
    /// <summary>
    /// Concrete implementation of an abstract <see cref="IDialogService" /> class.
    /// </summary>
    internal class DialogService : IDialogService
    {
        /// <summary>
        /// Shows a modal message box, so this call blocks until the user dismisses it.
        /// </summary>
        public void ReportServiceError() => MessageBox.Show("Unable to communicate with remote service");
    }
}
