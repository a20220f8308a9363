namespace Suite.Device.MiniDataLogger.Plugins.DeviceSetting
{
    /// <summary>
    /// Provides user interactions related to device settings (error reporting)
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows an error when the device setting service fails.
        /// </summary>
        void ReportServiceError();
    }
}
