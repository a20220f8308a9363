/*
 * Computes a 16-bit CRC over a byte array with polynomial 0x1021 and start value 0xFFFF,
 * processing the most significant bit first and applying no final XOR. A 256-entry lookup table is
 * built once in the static constructor, so each byte costs one table lookup.
 */
#pragma warning disable CS1591
namespace Suite.Device.MiniDataLogger
{
    internal class Crc16CCcittCalculator
    {
        private const ushort POLI = 0x1021;
        private const ushort INITIAL_VALUE = 0xFFFF;
        private static readonly ushort[] TABLE;

        public static ushort CalculateChecksum(byte[] buffer)
        {
            ushort crc = INITIAL_VALUE;
            for(int i = 0; i < buffer.Length; ++i) {
                // The table index is the CRC's high byte XOR the data byte. An empty buffer
                // returns 0xFFFF.
                crc = (ushort)((ushort)(crc << 8) ^ TABLE[((crc >> 8) ^ (0xff & buffer[i]))]);
            }
            return crc;
        }

        static Crc16CCcittCalculator()
        {
            TABLE = new ushort[256];
            ushort temp, sp;
            for (int i = 0; i < TABLE.Length; ++i) {
                temp = 0;
                sp = (ushort)(i << 8);
                for (int j = 0; j < 8; ++j) {
                    if (((temp ^ sp) & 0x8000) != 0) {
                        temp = (ushort)((temp << 1) ^ POLI);
                    } else {
                        temp = (ushort)(temp << 1);
                    }
                    sp = (ushort)(sp << 1);
                }
                TABLE[i] = temp;
            }
        }
    }
}
#pragma warning restore CS1591
