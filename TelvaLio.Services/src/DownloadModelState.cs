/*
 * The values an IDownloadModel reports through its State property.
 */
namespace TelvaLio.Services
{
    public enum DownloadModelState
    {
        Idle,
        Downloading,
        Completed,
        Canceled
    }
}
