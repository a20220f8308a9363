/*
 * Reads the start of a logger data block into a Header: a four-byte signature followed by three
 * version bytes. ReaderUtil wraps the stream and checks before each read that enough bytes remain
 * between Position and Length, throwing EOFException if they don't. So the stream must be seekable
 * and positioned at the block start before HeaderReader.Read is called. Multi-byte values are read
 * little-endian. TransformData bundles what a format transformer needs: the input stream, output
 * path, progress and cancellation hooks, and the ids of the records created for the import.
 */
using System;
using Suite.ServiceAgent.FmmImportServices;

namespace Suite.Device.MiniDataLogger.Import.BeefFormat
{
    /// <summary>
    /// Thrown by ReaderUtil when fewer bytes remain than a read needs; since it derives from
    /// IOException, a handler that catches both must list this one first.
    /// </summary>
    class EOFException : System.IO.IOException
    {
        public EOFException()
        {
        }
    };

    class InvalidDataException : System.IO.IOException
    {
        public InvalidDataException()
        {
        }
    };

    /// <summary>
    /// Being a struct, each assignment or argument pass copies it, so ids set on one copy are not
    /// seen through another.
    /// </summary>
    struct TransformData
    {
        public IProgressReporter ProgressReporter { get; set; }

        public ICancellationToken CancellationToken { get; set; }

        public System.IO.Stream InputStream { get; set; }

        public string OutputPath { get; set; }

        public long ExperimentId { get; set; }
        public long DeviceId { get; set; }
        public long DaqId { get; set; }
        public long LoggerId { get; set; }
    };

    class Header
    {
        public Version FormatVersion;

        public Header() { }
    }

    class HeaderReader
    {
        private System.IO.Stream stream_;
        private ReaderUtil util_;

        /// <summary>
        /// Returns null when the four bytes at the current position are not the signature; a stream
        /// too short for the signature or the version bytes throws EOFException instead.
        /// </summary>
        static public Header Read(System.IO.Stream stream)
        {
            HeaderReader reader = new HeaderReader(stream);
            return reader.Read();
        }

        public HeaderReader(System.IO.Stream stream)
        {
            stream_ = stream;
            util_ = new ReaderUtil(stream);
        }

        private Header Read()
        {

            if (!VerifySignature())
            {
                return null;
            }

            // The three bytes become major, minor and build of the Version, so bytes 1, 0, 0 give
            // 1.0.0.
            byte formatMajor = util_.ReadByte();
            byte formatMinor = util_.ReadByte();
            byte formatPatch = util_.ReadByte();
            Version formatVersion = new Version(formatMajor, formatMinor, formatPatch);

            return new Header
            {
                FormatVersion = formatVersion,
            };
        }

        private bool VerifySignature()
        {
            // The signature is read straight from the stream, so this length check must come
            // first; on a mismatch the loop stops early and leaves the stream just past the first
            // differing byte.
            util_.EnsureRemaining(4);

            bool success = true;
            for (int i = 0; i < 4; i++)
            {
                if (stream_.ReadByte() != BEEF[i])
                {
                    success = false;
                    break;
                }
            }

            return success;
        }

        /// <summary>
        /// The same four values are searched for by the stream scan in LoggerExperimentImporter.
        /// </summary>
        private static readonly byte[] BEEF = new byte[] { 11, 14, 14, 0xf };
    };

    class ReaderUtil
    {
        private System.IO.Stream stream_;
        private byte[] readBuffer_ = new byte[8];

        public ReaderUtil(System.IO.Stream stream)
        {
            stream_ = stream;
        }

        /// <summary>
        /// Compares against Length minus Position, so it works only on streams that support both.
        /// </summary>
        public void EnsureRemaining(long remaining)
        {
            if (stream_.Length - stream_.Position < remaining)
            {
                throw new EOFException();
            }
        }

        public byte ReadByte()
        {
            EnsureRemaining(1);

            return (byte)stream_.ReadByte();
        }

        public UInt16 ReadUint16()
        {
            EnsureRemaining(2);

            byte first = ReadByte();
            byte second = ReadByte();

            // Little-endian: bytes 0x34 then 0x12 give 0x1234.
            return (UInt16)((first) | (second << 8));
        }

        public UInt32 ReadUint32()
        {
            EnsureRemaining(4);

            // The shared eight-byte buffer is reused by every multi-byte read, so one ReaderUtil
            // must not be used from two threads at once.
            stream_.Read(readBuffer_, 0, 4);

            return (UInt32)((readBuffer_[0]) | (readBuffer_[1] << 8) | (readBuffer_[2] << 16) | (readBuffer_[3] << 24));
        }

        public UInt64 ReadUint64()
        {
            EnsureRemaining(8);

            stream_.Read(readBuffer_, 0, 8);

            return (UInt64)(readBuffer_[0]) | ((UInt64)(readBuffer_[1]) << 8) |
                ((UInt64)(readBuffer_[2]) << 16) | ((UInt64)(readBuffer_[3]) << 24) |
                ((UInt64)(readBuffer_[4]) << 32) | ((UInt64)(readBuffer_[5]) << 40) |
                ((UInt64)(readBuffer_[6]) << 48) | ((UInt64)(readBuffer_[7]) << 56);
        }
    };
}
