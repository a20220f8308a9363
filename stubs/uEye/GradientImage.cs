// Shared by the uEye and peak camera stand-ins: draws the image a simulated camera delivers.
using System;
using System.Runtime.InteropServices;

namespace CameraSimulation
{
    internal static class GradientImage
    {
        /// <summary>
        /// Writes a left-to-right grey ramp as 32-bit BGRA rows. Brightness grows with the exposure
        /// factor, so above 1 the saturated band moves to the left; each channel is scaled by its
        /// gain.
        /// </summary>
        public static void Render(IntPtr target, int width, int height, double exposure, double red, double green, double blue)
        {
            var row = new byte[width * 4];
            for (var x = 0; x < width; x++)
            {
                var value = exposure * 255 * x / (width - 1);
                row[x * 4] = Clip(value * blue);
                row[x * 4 + 1] = Clip(value * green);
                row[x * 4 + 2] = Clip(value * red);
                row[x * 4 + 3] = 255;
            }
            for (var y = 0; y < height; y++)
            {
                Marshal.Copy(row, 0, target + y * row.Length, row.Length);
            }
        }

        private static byte Clip(double value)
        {
            return (byte)Math.Max(0, Math.Min(255, value));
        }
    }
}
