namespace Suite.Device.MiniDataLogger.Plugins.ChannelSetting
{
    /// <summary>
    /// Provides user interactions related to channel settings (error reporting)
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows an error when the channel setting service fails.
        /// </summary>
        void ReportServiceError();
    }
}
