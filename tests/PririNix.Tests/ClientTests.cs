/*
 * Tests the PririNix client against a loopback TCP peer that speaks its wire format: a 37-byte
 * handshake, then frames of an 8-byte header (payload length, frame type) followed by the payload.
 * Connect runs the peer's blocking Accept on a thread while the client connects, and Answer serves
 * one echo call on another thread while the test thread waits in Echo. In these tests, frame type
 * 0 carries calls and responses, 1 carries server events and 2 disconnects. TestClient turns
 * events and disconnects into wait handles that the test thread waits on with timeouts.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Config;
using PririNix;
using Xunit;

namespace PririNix.Tests
{
    public class ClientTests
    {
        private const string FingerPrint = "0123456789ABCDEF0123456789ABCDEF";

        // A server on 127.0.0.1 speaking the framing: handshake, then length/type frames.
        private class Peer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which Port reads back after Start.
            /// </summary>
            private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            private Socket socket;

            public Peer()
            {
                listener.Start();
            }

            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            public void Accept(bool splitHandshake = false)
            {
                socket = listener.AcceptSocket();
                // Layout: bytes 0 to 3 hold the version, bytes 4 to 35 the 32 ASCII fingerprint
                // bytes, and byte 36 stays zero.
                byte[] handshake = new byte[37];
                handshake[3] = 1; // version 0.1
                Encoding.ASCII.GetBytes(FingerPrint, 0, 32, handshake, 4);
                // Sending 10 bytes, pausing, then sending the other 27 makes the client assemble
                // the handshake from more than one read.
                if (splitHandshake)
                {
                    socket.Send(handshake, 0, 10, SocketFlags.None);
                    Thread.Sleep(100);
                    socket.Send(handshake, 10, 27, SocketFlags.None);
                }
                else
                {
                    socket.Send(handshake);
                }
            }

            public void SendFrame(uint type, byte[] payload)
            {
                MemoryStream frame = new MemoryStream();
                // Header order is length first, then type, each written by Serialize_uint;
                // ReadCall reads the same 8 bytes back.
                Serialization.Serialize_uint((uint)payload.Length, frame);
                Serialization.Serialize_uint(type, frame);
                frame.Write(payload, 0, payload.Length);
                socket.Send(frame.ToArray());
            }

            // reads a call frame and returns its request id and argument stream
            public uint ReadCall(out uint methodId, out MemoryStream args)
            {
                MemoryStream header = new MemoryStream(Read(8));
                uint length = Serialization.Deserialize_uint(header);
                // A call must arrive as frame type 0.
                Assert.Equal(0u, Serialization.Deserialize_uint(header));
                args = new MemoryStream(Read((int)length));
                // The call payload starts with the method id and then the request id; the rest
                // stays in args for the caller to decode.
                methodId = Serialization.Deserialize_uint(args);
                return Serialization.Deserialize_uint(args);
            }

            public void SendResponse(uint requestId, ushort status, Action<MemoryStream> write)
            {
                MemoryStream payload = new MemoryStream();
                Serialization.Serialize_uint(requestId, payload);
                // The status goes out as two bytes, high byte first, between the request id and
                // the body that write appends.
                payload.WriteByte((byte)(status >> 8));
                payload.WriteByte((byte)status);
                write(payload);
                SendFrame(0, payload.ToArray());
            }

            public void Close()
            {
                socket.Close();
            }

            private byte[] Read(int count)
            {
                byte[] buffer = new byte[count];
                // Receive can return fewer bytes than asked for, so it loops until count bytes are
                // in the buffer.
                for (int read = 0; read < count;)
                {
                    read += socket.Receive(buffer, read, count - read, SocketFlags.None);
                }
                return buffer;
            }

            public void Dispose()
            {
                if (socket != null) socket.Close();
                listener.Stop();
            }
        }

        private class InvalidConfigException : ApplicationException
        {
            public InvalidConfigException(string message) : base(message) { }
        }

        private class ExceptionFactory : IApplicationExceptionFactory
        {
            public ApplicationException CreateExceptionInstance(int typeId, string message, MemoryStream inStream)
            {
                // Only type id 1 gets a specific exception. The tests expect id 0 to come back as
                // a plain ApplicationException and the unknown id 9 as a TransportException.
                return typeId == 1 ? new InvalidConfigException(message) : null;
            }
        }

        private class EchoCall : ACallWithResult<string>
        {
            private readonly string text;

            /// <summary>
            /// Method id 7 is the id that Answer asserts on the server side.
            /// </summary>
            public EchoCall(ClientImpl impl, string text) : base(impl, 7, new ExceptionFactory())
            {
                this.text = text;
            }

            protected override byte[] Serialize()
            {
                MemoryStream stream = new MemoryStream();
                Serialization.Serialize_string(text, stream);
                return stream.ToArray();
            }

            protected override string Deserialize(MemoryStream stream)
            {
                return Serialization.Deserialize_string(stream);
            }
        }

        private class TestClient : Client, IDisposable
        {
            public readonly AutoResetEvent EventReceived = new AutoResetEvent(false);
            public readonly ManualResetEvent Disconnected = new ManualResetEvent(false);
            public uint LastEvent;

            public TestClient() : base(FingerPrint)
            {
                DisconnectedByPeer += (sender, e) => Disconnected.Set();
            }

            public void Dispose()
            {
                Disconnect();
            }

            public string Echo(string text)
            {
                return new EchoCall(GetImpl(), text).Execute(5000);
            }

            /// <summary>
            /// Runs on the client's side, not the test thread, so the ordinal is stored before the
            /// event is set and the waiting test then reads it.
            /// </summary>
            protected override void NotifyServerEvent(uint eventIdOrdinal)
            {
                LastEvent = eventIdOrdinal;
                EventReceived.Set();
            }
        }

        private static TestClient Connect(Peer peer, bool splitHandshake = false)
        {
            TestClient client = new TestClient();
            // AcceptSocket blocks until the client connects, so the peer accepts on its own
            // thread. Joining it ensures the handshake has been sent before the client is
            // returned.
            Thread accept = new Thread(() => peer.Accept(splitHandshake));
            accept.Start();
            client.Connect("127.0.0.1", peer.Port);
            accept.Join();
            return client;
        }

        // answers one echo call with the given status and body
        private static Thread Answer(Peer peer, ushort status, Action<MemoryStream> write = null)
        {
            Thread thread = new Thread(() =>
            {
                uint methodId;
                MemoryStream args;
                uint requestId = peer.ReadCall(out methodId, out args);
                Assert.Equal(7u, methodId);
                string text = Serialization.Deserialize_string(args);
                // With no write given, the body is the argument upper-cased, so "grün" comes back
                // as "GRÜN".
                peer.SendResponse(requestId, status, write ?? (s => Serialization.Serialize_string(text.ToUpper(), s)));
            });
            thread.Start();
            return thread;
        }

        [Fact]
        public void CallGetsItsResponseAndServerEventsAreDispatched()
        {
            using (Peer peer = new Peer())
            using (TestClient client = Connect(peer, splitHandshake: true))
            {
                Thread answer = Answer(peer, 0);
                Assert.Equal("GRÜN", client.Echo("grün"));
                answer.Join();

                // An event frame whose 4-byte payload 0,0,0,2 must reach NotifyServerEvent as
                // ordinal 2.
                peer.SendFrame(1, new byte[] { 0, 0, 0, 2 });
                Assert.True(client.EventReceived.WaitOne(5000));
                Assert.Equal(2u, client.LastEvent);
            }
        }

        [Fact]
        public void ExceptionResponsesAreThrown()
        {
            using (Peer peer = new Peer())
            using (TestClient client = Connect(peer))
            {
                // An exception response has status 1, and its body is the int type id followed by
                // the message string.
                Thread answer = Answer(peer, 1, s => { Serialization.Serialize_int(1, s); Serialization.Serialize_string("bad config", s); });
                Assert.Equal("bad config", Assert.Throws<InvalidConfigException>(() => client.Echo("x")).Message);
                answer.Join();

                answer = Answer(peer, 1, s => { Serialization.Serialize_int(0, s); Serialization.Serialize_string("failed", s); });
                Assert.Equal("failed", Assert.Throws<ApplicationException>(() => client.Echo("x")).Message);
                answer.Join();

                answer = Answer(peer, 1, s => { Serialization.Serialize_int(9, s); Serialization.Serialize_string("unknown", s); });
                Assert.Throws<TransportException>(() => client.Echo("x"));
                answer.Join();
            }
        }

        [Fact]
        public void EmptyDisconnectFrameShutsTheClientDown()
        {
            using (Peer peer = new Peer())
            using (TestClient client = Connect(peer))
            {
                // A disconnect frame is type 2 with no payload; afterwards calls fail with "Client
                // is shutdown".
                peer.SendFrame(2, new byte[0]);

                Assert.True(client.Disconnected.WaitOne(5000));
                Assert.Equal("Client is shutdown", Assert.Throws<TransportException>(() => client.Echo("x")).Message);
            }
        }

        [Fact]
        public void PeerClosingReleasesThePendingCall()
        {
            using (Peer peer = new Peer())
            using (TestClient client = Connect(peer))
            {
                // The peer takes the call and closes without answering, so the Echo blocked on the
                // test thread must be released with a TransportException.
                Thread close = new Thread(() => { uint m; MemoryStream a; peer.ReadCall(out m, out a); peer.Close(); });
                close.Start();

                Assert.Equal("Client has shut down", Assert.Throws<TransportException>(() => client.Echo("x")).Message);
                Assert.True(client.Disconnected.WaitOne(5000));
                close.Join();
            }
        }

        [Fact]
        public void PeerClosingDuringASendFailsTheCallAndIsLogged()
        {
            // The MemoryAppender collects the log events. The configuration is reset in finally so
            // that later tests do not log into it.
            MemoryAppender appender = new MemoryAppender();
            BasicConfigurator.Configure(appender);
            try
            {
                using (Peer peer = new Peer())
                {
                    // The client is not in a using block, because disconnecting a reset socket can
                    // throw; that case is caught below.
                    TestClient client = Connect(peer);
                    Thread close = new Thread(() => { Thread.Sleep(500); peer.Close(); });
                    close.Start();

                    // 1 << 24 is 16,777,216 characters, large enough that the send is still
                    // running when the peer closes after 500 ms.
                    Assert.Throws<TransportException>(() => client.Echo(new string('x', 1 << 24)));
                    close.Join();
                    Thread.Sleep(500); // the failed send completes
                    try { client.Disconnect(); } catch (SocketException) { } // a reset socket can't be shut down
                }
            }
            finally
            {
                LogManager.ResetConfiguration();
            }
            // The appender keeps its captured events after the reset, so the check can run outside
            // the try.
            Assert.Contains(appender.GetEvents(), e => e.RenderedMessage == "Unable to send frame");
        }
    }
}
