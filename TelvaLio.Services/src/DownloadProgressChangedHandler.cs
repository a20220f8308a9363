/*
 * Handler shape for IDownloadModel.ProgressChanged: the sender plus a
 * DownloadProgressChangedEventArgs.
 */
namespace TelvaLio.Services
{
    public delegate void DownloadProgressChangedHandler(object sender, DownloadProgressChangedEventArgs eventArgs);
}
