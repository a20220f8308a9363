/*
 * Byte counts a caller can compare to see how far a transfer has got.
 */
using System;

namespace Suite.Device.MiniDataLogger
{
    public interface IProgressInfo
    {
        UInt64 BytesTransferred { get; }
        UInt64 BytesTotal { get; }
    }
}
