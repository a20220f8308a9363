/*
 * Runs one remote method call and returns its decoded result, blocking until a reply, a timeout, a
 * shutdown or a cancel arrives. It follows the same send, wait and cleanup sequence as the void
 * call class. The subclass supplies Serialize for the arguments and Deserialize for the returned
 * value. Cancel and Execute share callRecord and isCancelled under monitor.
 */
using System;
using System.IO;
using System.Threading;

namespace PririNix
{
    public abstract class ACallWithResult<Type> : ICallWithResult<Type>
    {
        // Implements ICallWithResult<Type>

        private ClientImpl clientImpl;
        private uint methodId;
        private IApplicationExceptionFactory exceptionFactory;
        private object monitor = new object();

        private PendingCallRecord callRecord;
        private bool isCancelled;

        public ACallWithResult(ClientImpl clientImpl, uint methodId, IApplicationExceptionFactory exceptionFactory)
        {
            this.clientImpl = clientImpl;
            this.methodId = methodId;
            this.exceptionFactory = exceptionFactory;
        }

        public void Cancel()
        {
            uint? pendingCallRequestId = null;

            lock (monitor)
            {
                if (!isCancelled)
                {
                    if (callRecord != null)
                    {
                        pendingCallRequestId = callRecord.requestId;
                    }

                    isCancelled = true;
                }
            }

            if (pendingCallRequestId != null)
            {
                clientImpl.RemovePendingCall(pendingCallRequestId.Value);
            }

            callRecord = null;
        }

        public Type Execute(int timeoutMilliseconds)
        {
            PendingCallRecord callRecord = null;

            lock (monitor)
            {
                // A record failed by a concurrent shutdown is caught after the wait.
                // FailPendingCall clears isPending, so the loop exits at once, and the isFailed
                // check then throws.
                if (!isCancelled)
                {
                    byte[] data = Serialize();
                    callRecord = clientImpl.CallForResult(methodId, data);
                    this.callRecord = callRecord;
                }
            }

            byte[] calleeResult = null;
            bool timedOut = false;
            bool isFailed = false;

            if (callRecord != null)
            {
                lock (callRecord.eventMonitor)
                {
                    while (callRecord.isPending && !timedOut)
                    {
                        timedOut = !Monitor.Wait(callRecord.eventMonitor, timeoutMilliseconds);
                    }

                    calleeResult = callRecord.resultBuffer;
                    isFailed = callRecord.isFailed;
                }
            }

            try
            {
                if (isFailed)
                {
                    throw new TransportException("Client has shut down");
                }

                if (timedOut)
                {
                    throw new TimeoutException("Method timeout");
                }

                // Returned unchanged when the call was cancelled or the status is neither 0 nor 1.
                // For reference types that value is null.
                Type result = default(Type);

                if (calleeResult != null)
                {
                    if (calleeResult.Length < 2)
                    {
                        throw new TransportException("Unexpected end of result buffer");
                    }

                    int readOffset = 0;

                    ushort returnTypeOrdinal = SerializationImpl.ReadNetworkUint16(calleeResult, ref readOffset);

                    if (returnTypeOrdinal == 0)
                    {
                        // general success
                        MemoryStream stream = new MemoryStream(callRecord.resultBuffer, readOffset, (calleeResult.Length - readOffset));
                        // Deserialize gets a stream over the bytes after the 2-byte status. For a
                        // 10-byte reply it sees 8 bytes, starting at offset 2.
                        result = Deserialize(stream);
                    }
                    else if (returnTypeOrdinal == 1)
                    {
                        MemoryStream stream = new MemoryStream(callRecord.resultBuffer, readOffset, (calleeResult.Length - readOffset));

                        // app-level exception
                        int exceptionTypeId = Serialization.Deserialize_int(stream);
                        // The factory reads any further fields from this stream, which is now
                        // positioned past the type id and the message.
                        string message = Serialization.Deserialize_string(stream);
                        if (exceptionTypeId != 0)
                        {
                            ApplicationException exception =
                                    exceptionFactory.CreateExceptionInstance(exceptionTypeId, message, stream);
                            if (exception == null)
                            {
                                throw new TransportException(
                                    "Application exception thrown remotely, but unable to find matching local exception type");
                            }
                            throw exception;
                        }
                        // With type id 0 this throws a plain ApplicationException carrying the
                        // remote message.
                        throw new ApplicationException(message);
                    }
                }

                return result;
            }
            finally
            {
                // Unregisters the call on every exit path. RemovePendingCall does nothing if a
                // shutdown has already cleared the table.
                lock (monitor)
                {
                    if (callRecord != null)
                    {
                        clientImpl.RemovePendingCall(callRecord.requestId);
                    }
                    this.callRecord = null;
                }
            }
        }

        protected abstract byte[] Serialize();

        /// <summary>
        /// Called only for status 0, with the stream positioned at the first byte of the return
        /// value.
        /// </summary>
        protected abstract Type Deserialize(MemoryStream stream);
    }
}
