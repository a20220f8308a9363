/*
 * Channel through which import code reports progress, information, warnings and errors, such as an
 * invalid header.
 */
namespace Suite.Device.MiniDataLogger.Import
{
    interface IProgressReporter
    {
        void ReportProgress(int progress);
        void ReportInfo(string message);
        void ReportWarning(string message);
        void ReportError(string message);
    }
}
