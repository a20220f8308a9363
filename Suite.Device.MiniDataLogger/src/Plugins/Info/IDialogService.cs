namespace Suite.Device.MiniDataLogger.Plugins.Info
{
    /// <summary>
    /// Provides user interactions related to device information (error reporting)
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows an error when the device info service fails.
        /// </summary>
        void ReportServiceError();
    }
}
