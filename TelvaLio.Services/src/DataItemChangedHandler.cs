/*
 * Handler shape for IDownloadModel.DataItemChanged: the sender plus a DataItemChangedEventArgs.
 */
namespace TelvaLio.Services
{
    public delegate void DataItemChangedHandler(object sender, DataItemChangedEventArgs eventArgs);
}
