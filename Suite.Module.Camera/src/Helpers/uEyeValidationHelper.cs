/*
 * Reads a camera's 64-byte persistent memory block to decide whether it carries the identifier
 * string at offset 30. When it does, the first six bytes are returned as the serial number. Both
 * public methods reject any other block length with an exception before reading.
 */
using System;
using System.Linq;
using System.Text;
using Suite.Module.Camera.Models.Interfaces;

namespace Suite.Module.Camera.Helpers
{
    public static class uEyeValidationHelper
    {
        private static readonly log4net.ILog Log =
       log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private const int IdentifierIndex = 30;
        private const string UniCamIdentifierString = "UniCamDevice";
        private const int SerialNumberIndex = 0;
        private const int SerialNumberLength = 6;

        /// <summary>
        /// Copies bytes 30 to 41 and decodes them as ASCII; at 64 bytes the copy stays in range.
        /// </summary>
        private static string ReadUniCamIdentifierFromByteArray(byte[] data)
        {
            byte[] buffer = new byte[UniCamIdentifierString.Length];
            Array.Copy(data, IdentifierIndex, buffer, 0, UniCamIdentifierString.Length);
            return Encoding.ASCII.GetString(buffer);
        }

        private static string ReadUniCamSerialFromByteArray(byte[] data)
        {
            byte[] buffer = new byte[SerialNumberLength];
            Array.Copy(data, SerialNumberIndex, buffer, 0, SerialNumberLength);
            return Encoding.ASCII.GetString(buffer);
        }

        public static string GetSerialNumber(byte[] persistentMemory)
        {
            if (persistentMemory.Length != 64) throw new Exception("Invalid persistent memory length");
            var isUnicam = CheckIfIsUniCam(persistentMemory);
            // A block without the identifier logs a warning and returns null rather than throwing.
            if (isUnicam == IsUniCamLogic.Yes) return ReadUniCamSerialFromByteArray(persistentMemory);
            Log.Warn("Attempting to read a UniCam Serial number from a non-UniCam device.");
            return null;
        }

        public static IsUniCamLogic CheckIfIsUniCam(byte[] persistentMemory)
        {
            if (persistentMemory.Length != 64) throw new Exception("Invalid persistent memory length");
            var result = ReadUniCamIdentifierFromByteArray(persistentMemory);
            // Only an exact ASCII match yields Yes; this method never returns Unknown.
            return result == UniCamIdentifierString ? IsUniCamLogic.Yes : IsUniCamLogic.No;
        }
    }
}
