/*
 * Defines the exceptions the client throws. ProtocolException and its two subtypes cover a failed
 * handshake, and TransportException covers connection, framing and shutdown errors. A local
 * TimeoutException is thrown when a call's wait expires, and RemoteApplicationException when a
 * remote error has no local type. Catching ProtocolException handles both handshake mismatches.
 */
using System;

namespace PririNix
{
    public class ProtocolException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ProtocolException()
        {
        }

        public ProtocolException(string message)
            : base(message)
        {
        }
    }

    public class VersionMismatchException : ProtocolException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public VersionMismatchException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown when the server's 32-character fingerprint differs from the client's.
    /// </summary>
    public class ServiceFingerPrintMismatch : ProtocolException
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ServiceFingerPrintMismatch()
        {
        }
    }

    public class TransportException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TransportException(string message)
            : base(message)
        {
        }

        public TransportException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A separate type from System.TimeoutException, so code that catches the system type will not
    /// catch this one.
    /// </summary>
    public class TimeoutException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public TimeoutException(string message)
            : base(message)
        {
        }

        public TimeoutException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class RemoteApplicationException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RemoteApplicationException(string message)
            : base(message)
        {
        }

        public RemoteApplicationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
