/*
 * Reads little-endian integers and raw bytes from a stream through an 8096-byte buffer, so callers
 * can take one value at a time without a stream call per byte. Each read first calls Request to
 * make sure enough bytes lie between the buffer position and the buffered length, then takes them
 * with ReadByte, which moves the position. Input that ends too early raises the local
 * EOFException, and IsEof tells a loop when the stream and the buffer are both drained.
 */
using System;
using System.IO;

namespace Suite.Device.FieldMultimeter.Import.EC.BinaryData
{
    internal class EOFException : IOException
    {
    }

    internal class ReaderUtil
    {
        private Stream stream_;

        private long bufferPosition_;

        private long bufferLength_;

        private byte[] buffer_ = new byte[8096];

        public ReaderUtil(Stream stream)
        {
            stream_ = stream;
        }

        public byte ReadByte()
        {
            Request(1);

            var value = buffer_[bufferPosition_];
            AdvancePosition(1);

            return value;
        }

        public ushort ReadUint16()
        {
            Request(2);

            var a = ReadByte();
            var b = ReadByte();

            return (ushort)(a | (b << 8));
        }

        public UInt32 ReadUint32()
        {
            Request(4);

            return (uint)(ReadByte() | (this.ReadByte() << 8) | (ReadByte() << 16) | (ReadByte() << 24));
        }

        public UInt64 ReadUint64()
        {
            Request(4);

            return ReadByte() |
                   ((ulong)this.ReadByte() << 8) |
                   ((ulong)ReadByte() << 16) |
                   ((ulong)ReadByte() << 24) |
                   ((ulong)ReadByte() << 32) |
                   ((ulong)ReadByte() << 40) |
                   ((ulong)ReadByte() << 48) |
                   ((ulong)ReadByte() << 56);
        }

        public void ReadBuffer(byte[] buffer, int offset, int count)
        {
            Request(count);

            for (var i = 0; i < count; ++i)
                buffer[offset + i] = ReadByte();
        }

        /// <summary>
        /// When fewer than the requested bytes remain, moves the leftover bytes to the front of the
        /// buffer and fills the rest from the stream, stopping early once the stream reaches its
        /// end. Example: with 2 bytes left and 4 requested, those 2 go to indexes 0 and 1 and up to
        /// 8094 new bytes land from index 2. If the refill still falls short, EOFException is
        /// thrown, so a request larger than the buffer always throws.
        /// </summary>
        public void Request(int requested)
        {
            var remaining = bufferLength_ - bufferPosition_;
            if (remaining < requested)
            {
                var read = buffer_.Length - remaining;
                for (var i = 0; i < remaining; ++i)
                {
                    buffer_[i] = buffer_[bufferPosition_ + i];
                }

                int totalRead = 0;
                while (totalRead < read)
                {
                    totalRead += stream_.Read(buffer_, (int)(remaining + totalRead), (int)(read - totalRead));
                    if (stream_.Position == stream_.Length)
                        break;
                }

                bufferLength_ = totalRead + remaining;

                bufferPosition_ = 0;
                remaining = bufferLength_;

                if (remaining < requested)
                    throw new EOFException();
            }
        }

        /// <summary>
        /// True only when the stream is at its end and every buffered byte has been consumed; the
        /// stream reaches its end well before the reader does.
        /// </summary>
        public bool IsEof
        {
            get
            {
                return (stream_.Position == stream_.Length) && ((bufferLength_ - bufferPosition_) == 0);
            }
        }

        private void AdvancePosition(int distance)
        {
            bufferPosition_ += distance;
        }
    }
}
