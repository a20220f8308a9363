/*
 * Packs doubles into IEEE 754 half-precision (16-bit) values and back, storing each half
 * little-endian, low byte first, so two halves fill four bytes or one half shares four bytes with
 * two raw bytes. Each double is first cast to float, then FloatToHalf converts the bit fields;
 * HalfToFloat reverses that and the result widens back to double.
 */
using System;

namespace Suite.Device.BriteZa.Multimeter.Helpers
{
    public static class NitrateHelper
    {
        public static byte[] EncodeAsHalfs(double value1, double value2)
        {
            byte[] encoded = new byte[4];
            ushort a = FloatToHalf((float)value1);
            ushort b = FloatToHalf((float)value2);

            encoded[0] = (byte)(a & 0xFF);
            encoded[1] = (byte)((a >> 8) & 0xFF);
            encoded[2] = (byte)(b & 0xFF);
            encoded[3] = (byte)((b >> 8) & 0xFF);

            return encoded;
        }
        public static Tuple<double, double> DecodeFromHalfs(byte[] data)
        {
            // Only the first four bytes are read; longer arrays are accepted and the rest is
            // ignored.
            if (data.Length < 4)
                throw new ArgumentException("Data skal være mindst 4 bytes");

            ushort rawValue1 = (ushort)(data[0] | (data[1] << 8));
            ushort rawValue2 = (ushort)(data[2] | (data[3] << 8));

            double value1 = HalfToFloat(rawValue1);
            double value2 = HalfToFloat(rawValue2);

            return Tuple.Create(value1, value2);
        }

        public static byte[] EncodeHalfAndBytes(double value, byte byte2, byte byte3 = 0)
        {
            byte[] encoded = new byte[4];

            ushort halfBits = FloatToHalf((float)value);

            encoded[0] = (byte)(halfBits & 0xFF);         // byte 0
            encoded[1] = (byte)((halfBits >> 8) & 0xFF);  // byte 1
            encoded[2] = byte2;
            encoded[3] = byte3;

            return encoded;
        }

        public static double DecodeHalfFromBytes(byte[] data)
        {
            if (data.Length < 2)
                throw new ArgumentException("Data skal være mindst 2 bytes");

            ushort halfBits = (ushort)(data[0] | (data[1] << 8));
            return HalfToFloat(halfBits);
        }

        private static ushort FloatToHalf(float value)
        {
            int bits = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
            int sign = (bits >> 16) & 0x8000;
            // Rebiases the float exponent (bias 127) to the half bias 15; for 1.0f, bits
            // 0x3F800000 give exp 15 and mantissa 0, so the result is 0x3C00.
            int exp = ((bits >> 23) & 0xff) - 127 + 15;
            int mantissa = bits & 0x007fffff;

            // Values too small even for a half subnormal become signed zero; otherwise the hidden
            // bit is restored and shifted right to form a subnormal.
            if (exp <= 0)
            {
                if (exp < -10)
                    return (ushort)sign;
                mantissa = (mantissa | 0x00800000) >> (1 - exp);
                return (ushort)(sign | (mantissa >> 13));
            }
            else if (exp >= 31)
            {
                return (ushort)(sign | 0x7c00);
            }
            // Dropping the low 13 mantissa bits truncates rather than rounds.
            return (ushort)(sign | (exp << 10) | (mantissa >> 13));
        }

        private static float HalfToFloat(ushort half)
        {
            int sign = (half & 0x8000) << 16;
            int exp = (half >> 10) & 0x1f;
            int mantissa = half & 0x3ff;

            if (exp == 0)
            {
                if (mantissa == 0)
                    return BitConverter.ToSingle(BitConverter.GetBytes(sign), 0);
                // Normalises a subnormal half: for 0x0001 the mantissa shifts 10 times, exp ends
                // at -9 after the increment, then 103 after adding 112, giving 2^-24.
                while ((mantissa & 0x400) == 0)
                {
                    mantissa <<= 1;
                    exp--;
                }
                exp++;
                mantissa &= ~0x400;
            }
            else if (exp == 31)
            {
                return BitConverter.ToSingle(BitConverter.GetBytes(sign | (0x7f800000 | (mantissa << 13))), 0);
            }
            exp += 112;
            mantissa <<= 13;

            return BitConverter.ToSingle(BitConverter.GetBytes(sign | (exp << 23) | mantissa), 0);
        }
    }
}
