using System;

namespace MivetixClientEnv.LPI.V3_0.Types
{
    /// <summary>
    /// Class thrown when invalid Config is sent.
    /// </summary>
    public class InvalidConfigException : ApplicationException
    {
        /// <summary>
        /// The message goes straight to ApplicationException; no other state is kept.
        /// </summary>
        public InvalidConfigException(String _message) : base (_message)
        {
        }
    }
}
