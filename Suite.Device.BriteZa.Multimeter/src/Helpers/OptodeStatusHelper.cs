/*
 * Extracts a status number from the fifth space-separated field of the first OPTO string,
 * returning false instead of throwing on bad input.
 */
using System;

namespace Suite.Device.BriteZa.Multimeter.Helpers
{
    public static class OptodeStatusHelper
    {
        public const int StatusFieldIndex = 4;

        public static bool TryGetStatusByte(string[] opto, out byte statusByte)
        {
            statusByte = 0;
            if (opto == null || opto.Length < 1 || opto[0] == null)
                return false;

            var fields = opto[0].Split(' ');
            if (fields.Length <= StatusFieldIndex)
                return false;

            if (!int.TryParse(fields[StatusFieldIndex], out var raw))
                return false;

            // The cast keeps the low 8 bits, so 300 becomes 44.
            statusByte = (byte)raw;
            return true;
        }
    }
}
