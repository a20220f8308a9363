namespace Suite.Device.MiniDataLogger.Plugins.SWUP
{
    /// <summary>
    /// Provides user interactions related to device updation (file access, error reporting)
    /// </summary>
    public interface IDialogService
    {
        void ReportServiceError();
        /// <summary>
        /// Asks the user for the update file; returns the chosen path.
        /// </summary>
        string PromptForUpdateFilePath();
    }
}
