using System;

namespace Suite.Device.Exceptions
{
    /// <summary>
    /// Descibes exception that might happen on import
    /// </summary>
    public class WrongImportFileVersionException : Exception
    {
        /// <summary>
        /// Thrown when an import file has an unsupported version.
        /// </summary>
        public WrongImportFileVersionException(string message)
            : base(message)
        {
        }
    }
}
