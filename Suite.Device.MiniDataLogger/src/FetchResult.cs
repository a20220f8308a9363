/*
 * Outcome of a fetch: OK is zero, and four values name kinds of failure.
 */
namespace Suite.Device.MiniDataLogger
{
    public enum FetchResult
    {
        OK = 0,
        UnknownFormat = 1,
        InvalidData = 2,
        TransferError = 3,
        IOError = 4
    }
}
