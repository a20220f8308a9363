/*
 * Appends samples to a stream: WriteUint64 low byte first, always 8 bytes, and WriteFloat as 4
 * bytes in BitConverter's byte order. Transformer gives each channel one over a MemoryStream and
 * reads the collected bytes back through Stream.
 */
using System;
using System.IO;

namespace Suite.Device.FieldMultimeter.Import.EC.VectorData
{
    internal class DbWriter
    {
        private Stream stream_;

        public DbWriter(Stream stream)
        {
            stream_ = stream;
        }

        public void WriteByte(byte value)
        {
            stream_.WriteByte(value);
        }

        public void WriteUint64(UInt64 value)
        {
            for (var i = 0; i < 8; ++i)
            {
                WriteByte((byte)(value & 0xFF));
                value >>= 8;
            }
        }

        public void WriteFloat(float value)
        {
            var converted = BitConverter.GetBytes(value);
            stream_.Write(converted, 0, converted.Length);
        }

        public Stream Stream
        {
            get
            {
                return stream_;
            }
        }
    }
}
