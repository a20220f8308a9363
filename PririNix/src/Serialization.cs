/*
 * Encodes and decodes argument and result values on a MemoryStream. 32-bit integers are written as
 * 4 big-endian bytes, booleans as one byte, and strings as a 4-byte byte count followed by the
 * UTF-8 bytes. Execute's exception decoding reads its type id and message through these methods.
 */
using System;
using System.IO;
using System.Text;
using log4net;

namespace PririNix
{
    public class Serialization
    {
        public static void Serialize_string(string value, MemoryStream stream)
        {
            // The prefix counts UTF-8 bytes, not characters: "hé" writes 00 00 00 03 and then 68
            // C3 A9.
            byte[] buffer = UTF8Encoding.UTF8.GetBytes(value);
            Serialize_uint((uint)buffer.Length, stream);
            stream.Write(buffer, 0, buffer.Length);
        }

        public static string Deserialize_string(MemoryStream stream)
        {
            long position = stream.Position;

            uint length = Deserialize_uint(stream);

            // On a short stream the position is restored to before the length prefix, so the
            // caller sees the stream unchanged.
            if ((stream.Length - stream.Position) < length)
            {
                stream.Position = position;
                throw new Exception("Unexpected end of stream");
            }

            byte[] buffer = new byte[length];
            stream.Read(buffer, 0, (int)length);

            return UTF8Encoding.UTF8.GetString(buffer);
        }

        public static void Serialize_int(int value, MemoryStream stream)
        {
            int offset = 0;

            byte[] buffer = new byte[4];
            SerializationImpl.WriteNetworkInt32(value, buffer, ref offset);
            stream.Write(buffer, 0, 4);
        }

        public static int Deserialize_int(MemoryStream stream)
        {
            byte[] buffer = new byte[4];
            // Reads exactly four bytes, the width Serialize_int writes.
            stream.Read(buffer, 0, 4);

            int offset = 0;

            return SerializationImpl.ReadNetworkInt32(buffer, ref offset);
        }

        public static void Serialize_uint(uint value, MemoryStream stream)
        {
            int offset = 0;

            byte[] buffer = new byte[4];
            SerializationImpl.WriteNetworkUint32(value, buffer, ref offset);
            stream.Write(buffer, 0, 4);
        }

        public static uint Deserialize_uint(MemoryStream stream)
        {
            byte[] buffer = new byte[4];
            stream.Read(buffer, 0, 4);

            int offset = 0;

            return SerializationImpl.ReadNetworkUint32(buffer, ref offset);
        }

        public static void Serialize_bool(bool value, MemoryStream stream)
        {
            int offset = 0;

            byte[] buffer = new byte[1];
            SerializationImpl.WriteNetworkBool(value, buffer, ref offset);
            stream.Write(buffer, 0, 1);
        }

        public static bool Deserialize_bool(MemoryStream stream)
        {
            if ((stream.Length - stream.Position) < 1)
            {
                throw new TransportException(" Unexpected end of stream");
            }

            byte[] buffer = new byte[1];
            stream.Read(buffer, 0, 1);

            int offset = 0;

            return SerializationImpl.ReadNetworkBool(buffer, ref offset);
        }
    }
}
