/*
 * Handle to a fetch that yields a FetchResult, can be cancelled and exposes progress.
 */
namespace Suite.Device.MiniDataLogger
{
    public interface IFetcherTask
    {
        FetchResult Get();
        void Cancel();
        bool IsCompleted { get; }
        IProgressInfo Progress { get; }
    }
}
