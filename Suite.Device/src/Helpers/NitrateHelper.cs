using System;
using System.Linq;
using System.Text;

namespace Suite.Device.Helpers {
    /// <summary>
    /// Consolidate nitrate energy and bandwidth constants into a single byte array
    /// </summary>
    public static class NitrateHelper {
        /// <summary>
        /// Encode two double values as 16-bit floats (half-precision) in a byte array
        /// </summary>
        /// <param name="value1">First value (bandwidth)</param>
        /// <param name="value2">Second value (energy)</param>
        /// <returns>4-byte array containing both values as half-precision floats</returns>
        public static byte[] EncodeAsHalfs(double value1, double value2) {
            // Layout: bytes 0-1 hold value1 and bytes 2-3 hold value2, each as little-endian half
            // bits. For example, 1.0 becomes 0x3C00, stored as 00 3C.
            byte[] result = new byte[4];



            ushort half1 = FloatToHalf((float)value1);
            ushort half2 = FloatToHalf((float)value2);

            // Split into little-endian bytes
            result[0] = (byte)(half1 & 0xFF);
            result[1] = (byte)((half1 >> 8) & 0xFF);
            result[2] = (byte)(half2 & 0xFF);
            result[3] = (byte)((half2 >> 8) & 0xFF);

            return result;
        }
        /// <summary>
        /// Decode two half-precision floats from a byte array
        /// </summary>
        /// <param name="data">Decode byte array containing consolidated values</param>
        /// <returns>Tuple containing decoded bandwidth and energy values as doubles</returns>
        public static Tuple<double, double> DecodeFromHalfs(byte[] data) {
            // Only the first four bytes are read, so longer arrays are accepted.
            if (data.Length < 4) {
                throw new ArgumentException("Data skal være mindst 4 bytes");
            }


            // Convert bytes to ushort (16-bit unsigned integers)
            ushort half1 = (ushort)((data[0]) | (data[1] << 8));
            ushort half2 = (ushort)((data[2]) | (data[3] << 8));

            // Convert half-precision floats to single-precision, then to double
            return Tuple.Create((double)HalfToFloat(half1), (double)HalfToFloat(half2));
        }

        /// <summary>
        /// Encode a half precision value and two bytes into a single byte array
        /// </summary>
        /// <param name="value"></param>
        /// <param name="byte2"></param>
        /// <param name="byte3"></param>
        /// <returns></returns>
        public static byte[] EncodeHalfAndBytes(double value, byte byte2, byte byte3=0x00) {
            byte[] result = new byte[4];

            // byte2 and byte3 are passed through untouched into bytes 2 and 3, and byte3 defaults
            // to 0.
            ushort half1 = FloatToHalf((float)value);

            // Split into little-endian bytes
            result[0] = (byte)(half1 & 0xFF);
            result[1] = (byte)((half1 >> 8) & 0xFF);
            result[2] = byte2;
            result[3] = byte3;

            return result;
        }

        /// <summary>
        /// Decode a byte array into a half-precision float
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static double DecodeHalfFromBytes(byte[] data) {

            // Only bytes 0-1 are read, so this also decodes the half from an EncodeHalfAndBytes
            // block.
            if (data.Length < 2) {
                throw new ArgumentException("Data skal være mindst 2 bytes");
            }


            // Convert bytes to ushort (16-bit unsigned integers)
            ushort half1 = (ushort)((data[0]) | (data[1] << 8));

            // Convert half-precision floats to single-precision, then to double
            return (double)HalfToFloat(half1);
        }

        #region Conversion helpers

        /// <summary>
        /// Convert a float value to half-precision representation (16-bit)
        /// </summary>
        private static ushort FloatToHalf(float value) {
            // Get the bit representation of our float
            int bits = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);

            // Extract sign, exponent, and mantissa
            int sign = (bits >> 16) & 0x8000;
            // Rebias from the single-precision bias of 127 to the half bias of 15, a shift of 112.
            // For example, 1.0f has a stored exponent of 127, which becomes 15.
            int exponent = ((bits >> 23) & 0xff) - (127 - 15); // Adjust from single to half bias
            int mantissa = bits & 0x7fffff;

            // Check for exponent overflow/underflow
            if (exponent <= 0) {
                // Below -10 the shift would push every mantissa bit out, so the result is a signed
                // zero.
                if (exponent < -10) {
                    // Underflow, return signed zero
                    return (ushort)sign;
                }

                // Denormalized number
                mantissa = (mantissa | 0x800000) >> (1 - exponent);
                // The implicit leading 1 is restored before shifting into subnormal position.
                return (ushort)(sign | ((mantissa + 0x1000) >> 13));
            }
            else if (exponent >= 0x1f) {
                // Overflow, return infinity
                return (ushort)(sign | 0x7c00);
            }

            // The low 13 mantissa bits are rounded half up; a carry moves into the exponent.
            return (ushort)(sign | ((exponent << 10) + ((mantissa + 0x1000) >> 13)));
        }

        /// <summary>
        /// Convert a half-precision float (16-bit) to single-precision float (32-bit)
        /// </summary>
        private static float HalfToFloat(ushort half) {
            // Extract sign, exponent, and mantissa
            int sign = (half & 0x8000) << 16;
            // The half bit layout is 1 sign bit, 5 exponent bits and 10 mantissa bits.
            int exponent = (half >> 10) & 0x1f;
            int mantissa = half & 0x3ff;

            if (exponent == 0) {
                if (mantissa == 0) {
                    // Zero, return signed zero
                    return BitConverter.ToSingle(BitConverter.GetBytes(sign), 0);
                }

                // Denormalized number, normalize it
                while ((mantissa & 0x400) == 0) {
                    // Shift until the hidden bit reaches 0x400, counting down the exponent to keep
                    // the value.
                    mantissa <<= 1;
                    exponent--;
                }

                // Exponent 0 in a half denotes an effective exponent of 1, hence the increment
                // before removing the hidden bit.
                exponent++;
                mantissa &= ~0x400;
            }
            else if (exponent == 0x1f) {
                // Infinity or NaN
                return BitConverter.ToSingle(BitConverter.GetBytes(sign | 0x7f800000 | (mantissa << 13)), 0);
            }

            // Normalize the exponent
            exponent += (127 - 15);

            // Assemble the final value
            int bits = sign | (exponent << 23) | (mantissa << 13);
            // BitConverter uses the host byte order for both calls, so the bit pattern is
            // preserved.
            return BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
        }
        #endregion

    }

}
