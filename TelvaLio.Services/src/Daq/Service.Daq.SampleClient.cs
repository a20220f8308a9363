/*
 * Receives framed sample data over TCP and raises an event for each frame. Connect opens the
 * socket and starts a chain of asynchronous receives in which each completion callback issues the
 * next read: an 8-byte header giving a DAQ id and a sample count, then a payload of four bytes per
 * sample, then the next header. ReceiverStateObject carries the buffer and progress of one read
 * across partial receives. Each complete payload is decoded into floats and delivered through
 * DataReady on the socket callback thread.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics;
using System.Net;

namespace TelvaLio.Services.Daq {

    /// <summary>
    /// Carries one decoded frame; as built by ProcessSamples, SampleCount equals Data.Length.
    /// </summary>
    public class DataReadyEventArgs : EventArgs {

        public DataReadyEventArgs(uint daqId, float[] data, uint sampleCount) {
            DAQId = daqId;
            Data = data;
            SampleCount = sampleCount;
        }

        public uint DAQId {
            get;
            private set;
        }
        public float[] Data {
            get;
            private set;
        }

        public uint SampleCount {
            get;
            private set;
        }
    }

    public class SampleClient {
        /// <summary>
        /// Volatile because socket callbacks on other threads read it; a caller sets it before
        /// Disconnect so that the ObjectDisposedException from the closed socket is not logged.
        /// </summary>
        private volatile Boolean _isDisconnecting = false;
        public event DataReadyDelegate DataReady;
        public Boolean IsDisconnecting {
            get {
                return _isDisconnecting;
            }
            set {
                _isDisconnecting = value;
            }
        }

        public SampleClient(string host, int port) {
            // An empty handler gives DataReady a subscriber from the start, so ProcessSamples can
            // invoke it without a null check.
            DataReady += delegate { };
            _headerBuffer = new byte[8];
            _client = new TcpClient();
            Host = host;
            Port = port;
        }

        public void Connect() {
            // Blocks until connected, then starts the receive chain and returns; frames arrive
            // afterwards on callback threads.
            _client.Connect(Host, Port);
            ReadHeader();
        }

        public void Disconnect() {
            // Closing disposes the socket, so the pending receive completes with
            // ObjectDisposedException; IsDisconnecting is not set here.
            _client.Close();
        }

        public string Host {
            get;
            private set;
        }
        public int Port {
            get;
            private set;
        }

        private static uint ReadNetworkUint32(byte[] buffer, ref int offset) {
            if (buffer.Length - offset < 4) {
                throw new Exception("Unexpected end of buffer");
            }
            // Bytes are assembled with offset+0 as the low byte, then NetworkToHostOrder swaps
            // them; on a little-endian host the net effect is a big-endian read, e.g. 00 00 00 05
            // becomes 0x05000000 and then 5.
            int value = buffer[offset + 3] << 24 |
                                 buffer[offset + 2] << 16 |
                                 buffer[offset + 1] << 8 |
                                 buffer[offset + 0];
            offset += 4;
            return (uint)IPAddress.NetworkToHostOrder(value);

        }

        private void ReadHeader() {
            // Starts a fresh header read at offset zero; _headerBuffer is reused for every frame,
            // which works because only one receive is outstanding and the header is decoded before
            // the payload read begins.
            ReceiverStateObject stateObject = new ReceiverStateObject(_client.Client, null, _headerBuffer, (uint)_headerBuffer.Length);
            ReadHeader(stateObject);
        }

        private void ReadHeader(ReceiverStateObject stateObject) {
            AsyncCallback callback = new AsyncCallback(OnHeaderReceived);
            // Resumes at BytesRead and asks only for the remaining bytes, so a header split over
            // several receives fills the buffer in order.
            _client.Client.BeginReceive(_headerBuffer, (int)stateObject.BytesRead, (int)(stateObject.BytesToRead - stateObject.BytesRead), SocketFlags.None, callback, stateObject);
        }

        private void ReadPayload(FrameHeader header) {
            // Four bytes per sample, e.g. a count of 3 needs a 12-byte payload.
            byte[] buffer = new byte[4 * header.SampleCount];
            ReceiverStateObject stateObject = new ReceiverStateObject(_client.Client, header, buffer, (uint)buffer.Length);
            ReadPayload(stateObject);
        }

        private void ReadPayload(ReceiverStateObject stateObject) {
            AsyncCallback callback = new AsyncCallback(OnPayloadReceived);
            _client.Client.BeginReceive(stateObject.Buffer, (int)stateObject.BytesRead, (int)(stateObject.BytesToRead - stateObject.BytesRead), SocketFlags.None, callback, stateObject);
        }

        private void OnHeaderReceived(IAsyncResult result) {
            ReceiverStateObject stateObject = (ReceiverStateObject)result.AsyncState;
            try {
                int numBytes = stateObject.Socket.EndReceive(result);
                // Zero bytes means the peer closed the connection; no further receive is issued,
                // so the chain ends quietly.
                if (numBytes > 0) {
                    stateObject.BytesRead += (uint)numBytes;
                    if (stateObject.BytesRead == stateObject.BytesToRead) {
                        // Got complete header
                        FrameHeader frameHeader = DecodeFrameHeader(stateObject.Buffer);
                        ReadPayload(frameHeader);
                    } else {
                        // receive rest of header
                        ReadHeader(stateObject);
                    }
                }
            } catch (ObjectDisposedException ode) {
                // Expected once the socket is closed by Disconnect or Shutdown; it is only logged
                // when no disconnect was announced.
                if (!IsDisconnecting) {
                    Trace.TraceWarning("Error in receiving Header", ode);
                }
            } catch (Exception e) {
                // Other failures are logged, and the chain stops here without closing the socket,
                // unlike on the payload path.
                Trace.TraceWarning("Error in receiving Header", e);
            }
        }

        private void OnPayloadReceived(IAsyncResult result) {
            ReceiverStateObject stateObject = (ReceiverStateObject)result.AsyncState;
            try {
                int numBytes = stateObject.Socket.EndReceive(result);
                if (numBytes > 0) {
                    stateObject.BytesRead += (uint)numBytes;
                    if (stateObject.BytesRead == stateObject.BytesToRead) {
                        // Got complete payload
                        ProcessSamples(stateObject);
                        // The next header is read only after the handlers return, so a slow
                        // handler delays receiving.
                        ReadHeader();
                    } else {
                        // receive rest of payload
                        ReadPayload(stateObject);
                    }
                }
            } catch (ObjectDisposedException ode) {
                if (!IsDisconnecting) {
                    Trace.TraceWarning("Error in receiving Payload", ode);
                }
            } catch (Exception e) {
                // This also catches exceptions thrown by DataReady handlers, which then close the
                // connection.
                Trace.TraceWarning("Error in receiving Payload", e);
                Shutdown();
            }
        }

        private FrameHeader DecodeFrameHeader(byte[] buffer) {
            int offset = 0;

            // Header layout: DAQ id in bytes 0 to 3, sample count in bytes 4 to 7.
            uint daqId = ReadNetworkUint32(buffer, ref offset);
            uint sampleCount = ReadNetworkUint32(buffer, ref offset);

            FrameHeader result = new FrameHeader(daqId, sampleCount);

            return result;
        }

        private void Shutdown() {
            _client.Close();
        }

        private void ProcessSamples(ReceiverStateObject stateObject) {

            uint sampleCount = stateObject.FrameHeader.SampleCount;
            int offset = 0;
            float[] samples = new float[sampleCount];
            int i = 0;
            for (int sample = 0; sample < sampleCount; ++sample) {
                uint rawSample = ReadNetworkUint32(stateObject.Buffer, ref offset);
                Byte[] rawBytes = BitConverter.GetBytes(rawSample);
                // Reinterprets the 32-bit pattern as an IEEE single, e.g. bytes 3F 80 00 00 give
                // 0x3F800000 and then 1.0f.
                float convertedToFloat = BitConverter.ToSingle(rawBytes, 0);
                samples[i++] = convertedToFloat;
            }

            DataReady(new DataReadyEventArgs(stateObject.FrameHeader.DaqId, samples, sampleCount));
        }

        private readonly TcpClient _client;
        private readonly byte[] _headerBuffer;
    }

    /// <summary>
    /// Represents a header used for a published data frame. The header contains information
    /// about the frame such as the number of samples contained in the payload.
    /// </summary>
    internal class FrameHeader {
        public uint DaqId;
        public uint SampleCount;

        public FrameHeader(uint daqId, uint sampleCount) {
            DaqId = daqId;
            SampleCount = sampleCount;
        }
    }

    /// <summary>
    /// Tracks one in-progress read: the target buffer, how many bytes are wanted and how many have
    /// arrived, plus the header for payload reads (null for header reads).
    /// </summary>
    internal class ReceiverStateObject {
        public Socket Socket;
        public FrameHeader FrameHeader;
        public uint BytesToRead;
        /// <summary>
        /// Advanced by each callback; a read is complete when this equals BytesToRead.
        /// </summary>
        public uint BytesRead;
        public Byte[] Buffer;
        public ReceiverStateObject(Socket socket, FrameHeader header, Byte[] buffer, uint bytesToRead) {
            Socket = socket;
            FrameHeader = header;
            BytesToRead = bytesToRead;
            BytesRead = 0;
            Buffer = buffer;
        }
    }
}
