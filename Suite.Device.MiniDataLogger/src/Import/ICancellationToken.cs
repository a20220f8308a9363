/*
 * Flag that long-running work, such as the import loop, polls to stop early.
 */
namespace Suite.Device.MiniDataLogger.Import
{
    public interface ICancellationToken
    {
        bool IsCancelling { get; }
    }
}
