/*
 * Implements a TCP client for a framed RPC protocol. Connect first reads a 37-byte handshake with
 * a blocking receive and checks its version and service fingerprint. It then starts an
 * asynchronous receive loop that reads an 8-byte header (payload length, frame type) followed by
 * the payload, and starts a thread that dispatches server events. CallForResult registers a
 * PendingCallRecord under pendingCallMonitor and sends a request frame; the receive loop,
 * RemovePendingCall or Shutdown later completes that record by pulsing its eventMonitor. Locks are
 * always taken with pendingCallMonitor first and a record's eventMonitor second.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;

namespace PririNix
{
    public class ClientImpl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set only at the end of a successful Connect and cleared by Disconnect, so a second
        /// Disconnect throws.
        /// </summary>
        private bool isConnected;

        /// <summary>
        /// Cleared only after a successful Connect, so any later Connect call throws.
        /// </summary>
        private bool acceptsConnect = true;

        private Thread eventThread;

        /// <summary>
        /// Written under eventLock; once true, DequeueEvent returns false even if events are still
        /// queued, which ends EventProc.
        /// </summary>
        private bool isEventThreadAborted;

        /// <summary>
        /// A single array shared by every header read: bytes 0-3 hold the payload length and bytes
        /// 4-7 hold the frame type.
        /// </summary>
        private byte[] headerBuffer;

        /// <summary>
        /// Incremented under pendingCallMonitor. As a uint it wraps to 0 after 4294967295, and
        /// Dictionary.Add throws if a wrapped id is still registered.
        /// </summary>
        private uint nextRequestId = 0;

        /// <summary>
        /// Guards pendingCalls, nextRequestId, acceptsCalls and the connection flags, and is always
        /// taken before any record's eventMonitor.
        /// </summary>
        private object pendingCallMonitor = null;

        private IDictionary<uint, PendingCallRecord> pendingCalls = null;

        /// <summary>
        /// True from a successful Connect until Shutdown. The receive callbacks also check it, so a
        /// zero-byte read after a local shutdown does not raise DisconnectedByPeer.
        /// </summary>
        private bool acceptsCalls = false;

        private TcpClient client = null;

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        public ClientImpl(string serviceFingerPrint, ServerEventHandler eventHandler)
        {
            pendingCallMonitor = new Object();

            pendingCalls = new Dictionary<uint, PendingCallRecord>();

            client = new TcpClient();

            headerBuffer = new byte[8];

            isEventThreadAborted = false;

            eventQueue = new Queue<uint>();

            this.serviceFingerPrint = serviceFingerPrint;

            this.eventHandler = eventHandler;
        }

        /// <summary>
        /// Connect to a server at the specified hostname and port.
        /// </summary>
        /// <exception>
        /// Throws an exception if a connection could not be established, or if the
        /// server handshake fails.
        /// </exception>
        public void Connect(string hostname, int port)
        {
            // The lock is held for the whole setup, so CallForResult and Disconnect wait until the
            // client is fully connected or Connect has failed.
            lock (pendingCallMonitor)
            {
                if (!acceptsConnect)
                {
                    throw new TransportException("Attempt to re-connect a client - client objects aren't re-usable");
                }

                try
                {
                    client.Connect(hostname, port);
                }
                catch (SocketException ex)
                {
                    throw new TransportException("Unable to connect", ex);
                }

                // The handshake is read synchronously before any asynchronous read starts, so its
                // bytes are never taken as a frame header.
                ReadHandshake();
                ReadHeader();

                try
                {
                    StartEventThread();
                }
                catch (Exception)
                {
                    Disconnect();

                    throw;
                }

                // All three flags change only after every step has succeeded; a failure leaves the
                // client refusing calls.
                acceptsConnect = false;

                isConnected = true;

                acceptsCalls = true;
            }
        }

        /// <summary>
        /// Disconnect from a server currently connected to.
        /// </summary>
        public void Disconnect()
        {
            lock (pendingCallMonitor)
            {
                if (!isConnected)
                {
                    throw new Exception("Not connected");
                }

                // The lock is released before StopEventThread, so the join does not hold
                // pendingCallMonitor while the event handler is still running.
                isConnected = false;
            }

            // This joins the event thread, so Disconnect cannot finish when called from that
            // thread; CheckAccess throws in that case.
            StopEventThread();

            // Pending calls are failed and new calls refused before the socket is closed.
            Shutdown();

            client.Client.Shutdown(SocketShutdown.Both);
            client.Client.Disconnect(false);
        }

        public void CheckAccess()
        {
            lock (pendingCallMonitor)
            {
                // Compares managed thread ids. Before Connect and after StopEventThread,
                // eventThread is null and the check passes.
                if (eventThread != null &&
                    Thread.CurrentThread.ManagedThreadId == eventThread.ManagedThreadId)
                {
                    throw new Exception("Illegal operation from event thread");
                }
            }
        }

        /// <summary>
        /// Returns the record while it is still pending. It completes when isPending goes false,
        /// either with resultBuffer set, with isFailed set, or with a null result after
        /// RemovePendingCall.
        /// </summary>
        public PendingCallRecord CallForResult(uint methodId, byte[] data)
        {
            PendingCallRecord pendingCall;

            CallRequestMessage message;

            lock (pendingCallMonitor)
            {
                if (!acceptsCalls)
                {
                    throw new TransportException("Client is shutdown");
                }

                uint requestId = nextRequestId++;

                message = new CallRequestMessage(methodId, requestId, data);

                pendingCall = new PendingCallRecord();
                pendingCall.requestId = requestId;
                pendingCall.methodId = methodId;
                pendingCall.isPending = true;
                // The record is registered before the frame is sent, so a fast response always
                // finds it in pendingCalls.
                pendingCalls.Add(requestId, pendingCall);
            }

            // Sent outside the lock as frame type 0. Send errors reported after BeginSend starts
            // go to OnFrameSent, not to this caller.
            SendFrame(0, message.Buffer);

            return pendingCall;
        }

        /// <summary>
        /// Attempts to remove a pending call from the queue, if it exists.
        /// If it does, signals the call's eventMonitor and releases it.
        /// </summary>
        /// <param name="requestId"></param>
        public void RemovePendingCall(uint requestId)
        {
            lock (pendingCallMonitor)
            {
                PendingCallRecord existingCall;
                
                if (pendingCalls.TryGetValue(requestId, out existingCall))
                {
                    lock (existingCall.eventMonitor)
                    {
                        existingCall.isPending = false;
                        // A waiter woken here sees the call as neither pending nor failed, with no
                        // result.
                        existingCall.resultBuffer = null;
                        Monitor.Pulse(existingCall.eventMonitor);
                    }

                    pendingCalls.Remove(requestId);
                }
            }
        }

        /// <summary>
        /// Raised by ShutdownByPeer on a socket callback thread, after all pending calls have been
        /// failed.
        /// </summary>
        public event DisconnectedByPeerHandler DisconnectedByPeer;

        private void SendFrame(uint messageType, byte[] message)
        {
            AsyncCallback callback = new AsyncCallback(OnFrameSent);

            // The frame is an 8-byte header plus the payload. For a 10-byte message the buffer is
            // 18 bytes: the length 10 in bytes 0-3, the type in bytes 4-7 and the message in bytes
            // 8-17. The length does not count the header.
            byte[] buffer = new byte[message.Length + 8];
            int offset = 0;

            SerializationImpl.WriteNetworkUint32((uint)message.Length, buffer, ref offset);
            SerializationImpl.WriteNetworkUint32(messageType, buffer, ref offset);

            Array.Copy(message, 0, buffer, 8, message.Length);

            try
            {
                // BeginSend returns at once; OnFrameSent ends the send, and a failure there shuts
                // the client down.
                client.Client.BeginSend(
                    buffer,
                    0,
                    buffer.Length,
                    SocketFlags.None,
                    callback,
                    new TransmitState(client.Client));
            }
            catch (SocketException ex)
            {
                throw new TransportException("Error sending request: ", ex);
            }
        }

        private void ReadHandshake()
        {
            // 37 bytes are consumed from the stream; DecodeHandshake uses only bytes 0-35.
            byte[] handshakeBuffer = new byte[37];

            int received = 0;
            int count;
            // Loops because Receive can return fewer bytes than asked. If the peer closes early,
            // Receive returns 0 and the remaining bytes stay zero.
            while (received < handshakeBuffer.Length &&
                   (count = client.Client.Receive(handshakeBuffer, received, handshakeBuffer.Length - received, SocketFlags.None)) > 0)
            {
                received += count;
            }
            Handshake hs = DecodeHandshake(handshakeBuffer);

            // Both major and minor versions must match exactly. On a mismatch the connection is
            // closed before the exception is thrown.
            if (hs.serverMajor != Constants.serverMajor ||
                hs.serverMinor != Constants.serverMinor)
            {
                client.Close();

                throw new VersionMismatchException(
                        string.Format("Version conflict detected. Remote RPC version is {0}.{1}, local RPC version is {2}.{3}",
                            hs.serverMajor, hs.serverMinor, Constants.serverMajor, Constants.serverMinor));
            }

            // An ordinal comparison with the 32-character fingerprint taken from the handshake.
            if (hs.serviceFingerPrint != serviceFingerPrint)
            {
                client.Close();

                throw new ServiceFingerPrintMismatch();
            }
        }

        private void ReadHeader()
        {
            ReceiverStateObject stateObject = new ReceiverStateObject(client.Client, null, headerBuffer, 8);

            ReadHeader(stateObject);
        }

        private void ReadHeader(ReceiverStateObject stateObject)
        {
            AsyncCallback callback = new AsyncCallback(OnHeaderReceived);

            // Starting at offset bytesRead lets a header that arrives in pieces be completed
            // across several callbacks.
            client.Client.BeginReceive(
                headerBuffer,
                (int)stateObject.bytesRead,
                (int)(stateObject.bytesToRead - stateObject.bytesRead),
                SocketFlags.None,
                callback,
                stateObject);
        }

        private void ReadPayload(FrameHeader header)
        {
            // the buffer grows as payload data arrives, up to the announced length
            byte[] buffer = new byte[Math.Min(header.payloadLength, 4096u)];

            // The initial capacity is capped at 4096; for example, a 10000-byte payload starts
            // with a 4096-byte buffer.
            ReceiverStateObject stateObject = new ReceiverStateObject(client.Client, header, buffer, header.payloadLength);

            ReadPayload(stateObject);
        }

        private void ReadPayload(ReceiverStateObject stateObject)
        {
            AsyncCallback callback = new AsyncCallback(OnPayloadReceived);

            if (stateObject.bytesToRead == 0)
            {
                // an empty payload is complete without a receive
                ProcessFrame(stateObject);
                // After an empty frame is handled, the loop goes straight on to the next header.
                ReadHeader();
                return;
            }

            // The buffer grows only when it is full and more data is expected. It doubles each
            // time but never beyond the announced length: for 10000 it goes 4096, then 8192, then
            // min(10000, 16384) = 10000. So a completed buffer is always exactly payloadLength
            // bytes long.
            if (stateObject.bytesRead == stateObject.buffer.Length &&
                stateObject.bytesRead < stateObject.bytesToRead)
            {
                long newSize = Math.Min((long)stateObject.bytesToRead, (long)stateObject.buffer.Length * 2);
                Array.Resize(ref stateObject.buffer, (int)newSize);
            }

            // Receives only into the free space of the current buffer, so one read never goes past
            // the announced length.
            client.Client.BeginReceive(
                stateObject.buffer,
                (int)stateObject.bytesRead,
                stateObject.buffer.Length - (int)stateObject.bytesRead,
                SocketFlags.None,
                callback,
                stateObject);
        }

        private Handshake DecodeHandshake(byte[] buffer)
        {
            int offset = 0;

            // The high 16 bits hold the major version and the low 16 bits the minor version; for
            // example, 0x00010002 decodes as version 1.2.
            uint version = SerializationImpl.ReadNetworkUint32(buffer, ref offset);

            // Bytes 4-35 are read as ASCII text to give the fingerprint.
            string fingerprint = System.Text.Encoding.ASCII.GetString(buffer, 4, 32);

            return new Handshake(version >> 16, version & 0xFFFF, fingerprint);
        }

        private FrameHeader DecodeFrameHeader(byte[] buffer)
        {
            int offset = 0;

            uint length = SerializationImpl.ReadNetworkUint32(buffer, ref offset);

            uint responseType = SerializationImpl.ReadNetworkUint32(buffer, ref offset);

            return new FrameHeader(length, responseType);
        }

        //
        // header received
        //
        private void OnHeaderReceived(IAsyncResult result)
        {
            ReceiverStateObject stateObject = (ReceiverStateObject)result.AsyncState;

            try
            {
                int bytesread = stateObject.socket.EndReceive(result);

                // A zero-byte read means the peer closed the connection.
                if (bytesread > 0)
                {
                    stateObject.bytesRead += (uint)bytesread;

                    // A new read is issued until all 8 header bytes are in, and only then is the
                    // header decoded.
                    if (stateObject.bytesRead == stateObject.bytesToRead)
                    {
                        FrameHeader header = DecodeFrameHeader(stateObject.buffer);

                        ReadPayload(header);
                    }
                    else
                    {
                        ReadHeader(stateObject);
                    }
                }
                else if (acceptsCalls)
                {
                    // the peer closed the connection
                    ShutdownByPeer();
                }
            }
            catch (SocketException ex)
            {
                log.Warn("Unable to read frame header", ex);

                // No further read is issued, so the receive loop ends here.
                Shutdown();
            }
        }

        //
        // payload received
        //
        private void OnPayloadReceived(IAsyncResult result)
        {
            ReceiverStateObject stateObject = (ReceiverStateObject)result.AsyncState;

            try
            {
                int bytesread = stateObject.socket.EndReceive(result);

                if (bytesread > 0)
                {
                    stateObject.bytesRead += (uint)bytesread;

                    if (stateObject.bytesRead == stateObject.bytesToRead)
                    {
                        // The frame is processed on the socket callback thread before the next
                        // header read starts, so frames are handled one at a time and in order.
                        ProcessFrame(stateObject);

                        // kick off an asynchronous read for next request frame
                        ReadHeader();
                    }
                    else
                    {
                        // Continues a partial payload, growing the buffer first if it is full.
                        ReadPayload(stateObject);
                    }
                }
                else if (acceptsCalls)
                {
                    // the peer closed the connection
                    ShutdownByPeer();
                }
            }
            catch (SocketException ex)
            {
                log.Warn("Unable to read frame payload", ex);

                Shutdown();
            }
        }

        /// <summary>
        /// async callback for completed sends
        /// </summary>
        /// <param name="result"></param>
        private void OnFrameSent(IAsyncResult result)
        {
            TransmitState transmitState = (TransmitState)result.AsyncState;
            Socket socket = transmitState.socket;

            try
            {
                // Ending the send is where errors from the asynchronous send appear.
                socket.EndSend(result);
            }
            catch (SocketException ex)
            {
                log.Warn("Unable to send frame", ex);

                Shutdown();
            }
        }

        private void ProcessFrame(ReceiverStateObject stateObject)
        {
            // Frame type 0 is a call response, 1 is a server event and 2 is a server-side
            // disconnect. Any other type is ignored and the loop goes on reading.
            if (stateObject.frameHeader.responseType == 0) /* call response */
            {
                CallResponseMessage message = new CallResponseMessage(stateObject.buffer);

                ProcessCallResponseMessage(message);
            }
            else if (stateObject.frameHeader.responseType == 1) /* server event */
            {
                EventMessage message = new EventMessage(stateObject.buffer);

                ProcessEventMessage(message);
            }
            else if (stateObject.frameHeader.responseType == 2) /* server-side disconnect */
            {
                ShutdownByPeer();
            }
        }

        private void ShutdownByPeer()
        {
            Shutdown();

            // The event is raised after Shutdown, so handlers see the client already refusing
            // calls.
            if (DisconnectedByPeer != null)
            {
                DisconnectedByPeer(this, new EventArgs());
            }
        }

        //
        // process asynchronous call response
        //
        private void ProcessCallResponseMessage(CallResponseMessage message)
        {
            // Locks are taken in the same order as in RemovePendingCall and FailPendingCall, so
            // these methods cannot deadlock against each other.
            lock (pendingCallMonitor)
            {
                PendingCallRecord callRecord;

                // Responses for unknown ids, such as calls already removed, are dropped. A
                // completed record stays in pendingCalls until RemovePendingCall or Shutdown
                // removes it.
                if (pendingCalls.TryGetValue(message.RequestId, out callRecord))
                {
                    lock (callRecord.eventMonitor)
                    {
                        callRecord.isPending = false;
                        callRecord.resultBuffer = message.Payload;
                        Monitor.Pulse(callRecord.eventMonitor);
                    }
                }
            }
        }

        //
        // Process a server event message
        //
        private void ProcessEventMessage(EventMessage message)
        {
            Trace.Assert(eventHandler != null);

            // Only the id is queued, so a slow handler on the event thread never stalls the
            // receive loop.
            EnqueueEvent(message.EventId);
        }

        //
        // Start the event thread
        //
        private void StartEventThread()
        {
            Trace.Assert(isEventThreadAborted == false);
            // The queue must be empty here, so a restart never replays old events.
            Trace.Assert(eventQueue.Count == 0);

            eventThread = new Thread(new ThreadStart(EventProc));
            eventThread.Start();
        }

        //
        // Stop the event thread
        //
        private void StopEventThread()
        {
            lock (eventLock)
            {
                isEventThreadAborted = true;
                // The pulse wakes the event thread if it is blocked in DequeueEvent. Events still
                // in the queue are not dispatched.
                Monitor.Pulse(eventLock);
            }

            // Waits until a handler that is running has returned.
            eventThread.Join();

            eventThread = null;
        }

        //
        // Adds a new event to the event queue
        //
        private void EnqueueEvent(uint eventId)
        {
            lock (eventLock)
            {
                eventQueue.Enqueue(eventId);
                // Only the event thread waits on eventLock, so a single Pulse is enough to wake
                // it.
                Monitor.Pulse(eventLock);
            }
        }

        //
        // Tries to obtain the next event from the event queue
        //
        private bool DequeueEvent(out uint eventId)
        {
            bool success = false;
            eventId = 0;

            lock (eventLock)
            {
                // The wait sits in a loop so that the thread sleeps again unless there is an event
                // or a stop request.
                while (isEventThreadAborted == false &&
                       eventQueue.Count == 0)
                {
                    Monitor.Wait(eventLock);
                }

                // A stop request takes priority over any events still queued.
                if (isEventThreadAborted == false)
                {
                    eventId = eventQueue.Dequeue();
                    success = true;
                }
            }

            return success;
        }

        //
        // Event dispatch thread 
        //
        private void EventProc()
        {
            while (true)
            {
                uint eventId = 0;

                if (DequeueEvent(out eventId) == false)
                {
                    break;
                }

                // Handler exceptions are logged so that one bad event does not end the dispatch
                // thread.
                try
                {
                    Console.WriteLine("Dispatching " + eventId.ToString());
                    eventHandler(eventId);
                    Console.WriteLine("Dispatching done " + eventId.ToString());
                }
                catch (Exception ex)
                {
                    log.Error("Exception caught while processing server event", ex);
                }
            }
        }

        /// <summary>
        /// release all pending calls
        /// </summary>
        private void Shutdown()
        {
            log.Warn("Client shutting down - pending calls are released");

            lock (pendingCallMonitor)
            {
                // FailPendingCall takes pendingCallMonitor again, which works because Monitor
                // locks are reentrant.
                foreach (KeyValuePair<uint, PendingCallRecord> entry in pendingCalls)
                {
                    PendingCallRecord callRecord = entry.Value;

                    FailPendingCall(callRecord);
                }

                // Shutdown can run more than once, for example after a read error and then from
                // Disconnect; later runs find an empty dictionary.
                pendingCalls.Clear();

                // From here on, CallForResult throws.
                acceptsCalls = false;
            }
        }

        private void FailPendingCall(PendingCallRecord callRecord)
        {
            lock (pendingCallMonitor)
            {
                lock (callRecord.eventMonitor)
                {
                    // resultBuffer is not changed; the waiter should check isFailed before reading
                    // a result.
                    callRecord.isFailed = true;
                    callRecord.isPending = false;
                    Monitor.Pulse(callRecord.eventMonitor);
                }
            }
        }

        /// <summary>
        /// server data
        /// </summary>
        private string serviceFingerPrint;

        ServerEventHandler eventHandler;

        /// <summary>
        /// Guards eventQueue and isEventThreadAborted, and is the monitor the event thread waits
        /// on.
        /// </summary>
        private object eventLock = new object();

        private Queue<uint> eventQueue = new Queue<uint>();
    }
}
