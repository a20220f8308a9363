/*
 * Receives progress, info, warning and error messages from importers such as Transformer.
 */
namespace Suite.Device.FieldMultimeter.Import
{
    internal interface IProgressReporter
    {
        void ReportProgress(int progress);

        void ReportInfo(string message);

        void ReportWarning(string message);

        void ReportError(string message);
    }
}
