/*
 * Reads and writes fixed-width big-endian integers and one-byte booleans at an offset in a byte
 * array. Each call advances the offset past the value, so calls can be chained. The readers throw
 * TransportException when fewer bytes remain than the value needs; the writers assume the buffer
 * has room.
 */
using System;

namespace PririNix
{
    public class SerializationImpl
    {
        public static void WriteNetworkInt32(int value, byte[] buffer, ref int offset)
        {
            uint uvalue;

            if (value >= 0)
            {
                uvalue = (uint)(value);
            }
            else
            {
                // Maps a negative value to its two's-complement bit pattern: -1 gives 0xFFFFFFFF -
                // 0, and -2 gives 0xFFFFFFFE.
                uvalue = (uint)(0xffffffff - ((-value) - 1));
            }

            // The most significant byte goes first, so 0x01020304 is written as 01 02 03 04.
            buffer[offset] = (byte)(uvalue >> (8 * 3));
            buffer[offset + 1] = (byte)(uvalue >> (8 * 2));
            buffer[offset + 2] = (byte)(uvalue >> (8 * 1));
            buffer[offset + 3] = (byte)uvalue;
            offset += 4;
        }

        public static void WriteNetworkUint32(uint value, byte[] buffer, ref int offset)
        {
            buffer[offset] = (byte)(value >> (8 * 3));
            buffer[offset + 1] = (byte)(value >> (8 * 2));
            buffer[offset + 2] = (byte)(value >> (8 * 1));
            buffer[offset + 3] = (byte)value;
            offset += 4;
        }

        public static void WriteNetworkBool(bool value, byte[] buffer, ref int offset)
        {
            // Writes 0xFF for true and 0 for false.
            buffer[offset] = (byte)(value ? 0xff : 0);
            offset += 1;
        }

        public static int ReadNetworkInt32(byte[] buffer, ref int offset)
        {
            if (buffer.Length - offset < 4)
            {
                throw new TransportException(" Unexpected end of buffer");
            }

            // The shifts assemble the big-endian bytes directly into an int, so the result already
            // carries the sign: FF FF FF FE gives -2.
            int value = (buffer[offset] << (8 * 3)) | (buffer[offset + 1] << (8 * 2)) | (buffer[offset + 2] << 8) | (buffer[offset + 3] << 0);

            if ((buffer[0] & 0x80) != 0)
            {
                value = -((int)((~(uint)(value)) & 0xffffffff)) - 1;
            }

            offset += 4;

            return value;
        }

        public static uint ReadNetworkUint32(byte[] buffer, ref int offset)
        {
            if (buffer.Length - offset < 4)
            {
                throw new TransportException(" Unexpected end of buffer");
            }

            // Shifting a byte of 0x80 or more by 24 sets the int's sign bit. The cast to uint
            // keeps the bits, so FF FF FF FE reads as 4294967294.
            int value = (buffer[offset] << (8 * 3)) | (buffer[offset + 1] << (8 * 2)) | (buffer[offset + 2] << 8) | (buffer[offset + 3] << 0);

            offset += 4;

            return (uint)value;
        }

        public static UInt16 ReadNetworkUint16(byte[] buffer, ref int offset)
        {
            if (buffer.Length - offset < 2)
            {
                throw new TransportException(" Unexpected end of buffer");
            }

            // Bytes 01 02 read as 0x0102, which is 258.
            UInt16 value = (UInt16)((buffer[offset] << 8) | (buffer[offset + 1] << 0));

            offset += 2;

            return value;
        }

        public static bool ReadNetworkBool(byte[] buffer, ref int offset)
        {
            if (buffer.Length - offset < 1)
            {
                throw new TransportException(" Unexpected end of buffer");
            }

            // Any nonzero byte reads as true, which covers the 0xFF that WriteNetworkBool writes.
            bool value = (buffer[offset] != 0) ? true : false;

            offset += 1;

            return value;
        }
    }
}
