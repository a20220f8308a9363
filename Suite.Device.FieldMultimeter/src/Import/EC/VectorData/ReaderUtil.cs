/*
 * Buffered little-endian reader used by the vector data Transformer. It works like the binary-data
 * reader but has a 1 MiB buffer, a Skip that discards bytes, static helpers that decode 16-bit
 * words from a byte array, and a Position that counts consumed bytes. Request refills the buffer
 * before every read or skip, and EOFException reports input that ends too early.
 */
using System;
using System.IO;

namespace Suite.Device.FieldMultimeter.Import.EC.VectorData
{
    internal class EOFException : IOException
    {
    }

    internal class ReaderUtil
    {
        private Stream stream_;

        private long bufferPosition_;

        private long bufferLength_;

        /// <summary>
        /// 1 MiB, which also caps how many bytes one Request or Skip can cover.
        /// </summary>
        private byte[] buffer_ = new byte[1024 * 1024];

        /// <summary>
        /// Counts bytes handed to callers, so it trails the stream's own position, which runs ahead
        /// by whatever still sits unread in the buffer.
        /// </summary>
        private long position_;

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
        /// Keeps the unread tail, shifts it to index 0 and tops the buffer up from the stream,
        /// leaving the loop once the stream is at its end; throws EOFException when fewer than the
        /// requested bytes are available even after the refill.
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
        /// Requests the bytes first, so skipping past the end of the input throws EOFException
        /// instead of moving the position beyond the buffered data.
        /// </summary>
        public void Skip(int size)
        {
            Request(size);

            AdvancePosition(size);
        }

        public static ushort ToWord(byte[] buffer, int offset)
        {
            var a = buffer[offset + 0];
            var b = buffer[offset + 1];

            return (ushort)(a | (b << 8));
        }

        /// <summary>
        /// Same byte order as ToWord but read as signed: bytes 0x18 and 0xFC give 0xFC18, which is
        /// -1000.
        /// </summary>
        public static short ToSignedWord(byte[] buffer, int offset)
        {
            var a = buffer[offset + 0];
            var b = buffer[offset + 1];

            return (short)(a | (b << 8));
        }

        public bool IsEof
        {
            get
            {
                return (stream_.Position == stream_.Length) && ((bufferLength_ - bufferPosition_) == 0);
            }
        }

        public long Position
        {
            get
            {
                return position_;
            }
        }

        private void AdvancePosition(int distance)
        {
            bufferPosition_ += distance;
            position_ += distance;
        }
    }
}
