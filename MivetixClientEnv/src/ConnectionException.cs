using System;

namespace MivetixClientEnv
{
    /// <summary>
    /// Indicates a failure relating to the connection to the target.
    /// </summary>
    public class ConnectionException : Exception
    {
        /// <summary>
        /// Only a message is kept; Connection logs the original cause before throwing this.
        /// </summary>
        public ConnectionException(string message) : base(message)
        {
        }
    }
}
