/*
 * Holds the wire structures of the protocol: the decoded handshake and frame header, the state
 * carried through asynchronous sends and receives, and the message bodies built for requests or
 * parsed from responses and events. All multi-byte fields are 4-byte big-endian values written and
 * read through SerializationImpl. Constants gives the protocol version the handshake must match.
 */
using System;
using System.Net.Sockets;

namespace PririNix
{
    class Handshake
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Handshake(uint serverMajor, uint serverMinor, string fingerPrint)
        {
            this.serverMajor = serverMajor;
            this.serverMinor = serverMinor;
            this.serviceFingerPrint = fingerPrint;
        }

        // public data
        public uint serverMajor;
        public uint serverMinor;
        public string serviceFingerPrint;
    }

    class FrameHeader
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public FrameHeader(uint payloadLength, uint requestId)
        {
            this.payloadLength = payloadLength;
            // The constructor's second argument is stored as responseType, the frame's message
            // type.
            this.responseType = requestId;
        }

        // public data
        public uint payloadLength;
        public uint responseType;
    }

    /// <summary>
    /// StateObject class for async I/O.
    /// </summary>
    class ReceiverStateObject
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ReceiverStateObject(Socket socket, FrameHeader header, byte[] buffer, uint bytesToRead)
        {
            this.socket = socket;
            this.frameHeader = header;
            // bytesToRead is the target count: 8 for a header, or the announced length for a
            // payload. For a payload it can exceed the buffer's current size while the buffer
            // grows.
            this.bytesToRead = bytesToRead;
            this.bytesRead = 0;
            this.buffer = buffer;
        }

        // socket
        public Socket socket;

        // header
        public FrameHeader frameHeader;

        // payload
        public uint bytesToRead;
        /// <summary>
        /// Advanced by each completed receive. The read is complete when it equals bytesToRead.
        /// </summary>
        public uint bytesRead;
        /// <summary>
        /// Passed by ref to Array.Resize when the payload buffer grows, which requires it to be a
        /// field.
        /// </summary>
        public byte[] buffer;
    }

    /// <summary>
    /// Carries the socket to OnFrameSent, so EndSend is called on the socket that started the send.
    /// </summary>
    class TransmitState
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TransmitState(Socket socket)
        {
            this.socket = socket;
        }

        // public data
        public Socket socket;
    }

    class CallRequestMessage
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CallRequestMessage(uint methodId, uint requestId, byte[] payload)
        {
            // Body layout is methodId then requestId, 4 bytes each, then the serialized arguments.
            // A 5-byte payload gives a 13-byte buffer.
            Buffer = new byte[8 + payload.Length];
            int offset = 0;

            SerializationImpl.WriteNetworkUint32(methodId, Buffer, ref offset);
            SerializationImpl.WriteNetworkUint32(requestId, Buffer, ref offset);

            Array.Copy(payload, 0, Buffer, 8, payload.Length);
        }

        // public data
        public byte[] Buffer { get; private set; }
    }

    class CallResponseMessage
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CallResponseMessage(byte[] buffer)
        {
            int offset = 0;

            // The first 4 bytes are the request id. The copied remainder begins with the 2-byte
            // status that Execute decodes, and a buffer under 4 bytes fails in ReadNetworkUint32.
            RequestId = SerializationImpl.ReadNetworkUint32(buffer, ref offset);

            Payload = new byte[buffer.Length - 4];

            Array.Copy(buffer, 4, Payload, 0, Payload.Length);
        }

        public uint RequestId { get; private set; }

        public byte[] Payload { get; private set; }
    }

    class EventMessage
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public EventMessage(byte[] buffer)
        {
            int offset = 0;

            // Only the first 4 bytes are used, as the event id. Any further bytes are ignored.
            EventId = SerializationImpl.ReadNetworkUint32(buffer, ref offset);
        }

        public uint EventId { get; private set; }
    }

    class Constants
    {
        /// <summary>
        /// Compared with the major and minor numbers in the server's handshake.
        /// </summary>
        public const int serverMajor = 0;
        public const int serverMinor = 1;
    };
}
