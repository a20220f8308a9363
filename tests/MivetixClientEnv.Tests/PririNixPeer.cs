/*
 * Serves as a minimal PririNix server for tests. The constructor binds a loopback TcpListener and
 * starts a background thread that serves clients one at a time. For each client, the thread writes
 * a 37-byte handshake. It then reads frames of an 8-byte header and a body, dispatches on the
 * body's first uint, and writes back a frame holding the handler's output. Calls is filled under a
 * lock by that thread and read through CallsMade from the test thread. Dispose stops the listener,
 * which ends the serving loop through the caught exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PririNix;

namespace MivetixClientEnv.Tests
{
    /// <summary>
    /// A PririNix service on 127.0.0.1: sends the handshake (RPC version 0.1 and the service
    /// fingerprint) to each client, then answers every call frame with what the method's handler
    /// writes after a success status.
    /// </summary>
    internal sealed class PririNixPeer : IDisposable
    {
        private readonly TcpListener listener_;
        private readonly string fingerprint_;
        private readonly Dictionary<uint, Action<MemoryStream, MemoryStream>> methods_;

        /// <summary>Method ids in the order they were called.</summary>
        public readonly List<uint> Calls = new List<uint>();

        public PririNixPeer(int port, string fingerprint, Dictionary<uint, Action<MemoryStream, MemoryStream>> methods)
        {
            fingerprint_ = fingerprint;
            methods_ = methods;
            listener_ = new TcpListener(IPAddress.Loopback, port);
            listener_.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (var client = listener_.AcceptTcpClient())
                    using (var stream = client.GetStream())
                    {
                        var handshake = new MemoryStream();
                        Serialization.Serialize_uint(1, handshake);
                        // Exactly 32 bytes are written, so the fingerprint must be 32 ASCII
                        // characters; the 37 bytes sent are the uint, these 32 bytes and the zero
                        // byte.
                        handshake.Write(Encoding.ASCII.GetBytes(fingerprint_), 0, 32);
                        handshake.WriteByte(0);
                        stream.Write(handshake.ToArray(), 0, 37);
                        byte[] header;
                        // Read returns null once the client closes, which ends this loop and
                        // disposes the client before the next one is accepted.
                        while ((header = Read(stream, 8)) != null)
                        {
                            // The header's first uint is the body's length. The body starts with
                            // the method id, then a uint that is copied to the head of the result,
                            // followed by two zero bytes as the success status, before the handler
                            // appends its output.
                            var call = new MemoryStream(Read(stream, (int)Serialization.Deserialize_uint(new MemoryStream(header))));
                            var methodId = Serialization.Deserialize_uint(call);
                            var result = new MemoryStream();
                            Serialization.Serialize_uint(Serialization.Deserialize_uint(call), result);
                            result.Write(new byte[2], 0, 2);
                            lock (Calls)
                                Calls.Add(methodId);
                            methods_[methodId](call, result);
                            var frame = new MemoryStream();
                            // The reply header has the same shape as the request header: the
                            // result length, then a zero uint.
                            Serialization.Serialize_uint((uint)result.Length, frame);
                            Serialization.Serialize_uint(0, frame);
                            result.WriteTo(frame);
                            stream.Write(frame.ToArray(), 0, (int)frame.Length);
                        }
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// Loops because a stream read may return fewer bytes than asked for; returns null if the
        /// stream ends before count bytes arrive, even partway through a frame.
        /// </summary>
        private static byte[] Read(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    return null;
            }
            return buffer;
        }

        /// <summary>
        /// Copies under the same lock the serving thread adds with, so the caller gets a consistent
        /// snapshot.
        /// </summary>
        public uint[] CallsMade()
        {
            lock (Calls)
                return Calls.ToArray();
        }

        public void Dispose()
        {
            listener_.Stop();
        }
    }
}
