/*
 * Declares the event callback signature and the per-call record through which ClientImpl hands a
 * response, or a failure, to the thread waiting in Execute.
 */
using System;

namespace PririNix
{
    public delegate void ServerEventHandler(uint eventIdOrdinal);

    public class PendingCallRecord
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PendingCallRecord()
        {
        }

        public uint requestId;
        public uint methodId;
        public byte[] resultBuffer;
        public bool isPending;
        public bool isFailed;
        public Object eventMonitor = new Object();
    };
}
