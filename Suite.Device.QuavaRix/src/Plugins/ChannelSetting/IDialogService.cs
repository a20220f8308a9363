/*
 * Declares a dialog service contract for reporting service errors.
 */
namespace Suite.Device.QuavaRix.Plugins.ChannelSetting {
    public interface IDialogService {
        void ReportServiceError();
    }
}
