namespace Suite.Device.MiniDataLogger.Plugins.Clock
{
    /// <summary>
    /// Provides user interactions related to the device clock (error reporting)
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows an error when the clock service fails.
        /// </summary>
        void ReportServiceError();
    }
}
