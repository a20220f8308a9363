using System;
using MivetixClientEnv.SystemInfo.Types;

namespace MivetixClientEnv.SystemInfo {
    /// <summary>
    /// LPIVersion reports the protocol version the server speaks, while AppVersion and AppName
    /// describe the hosting application.
    /// </summary>
    public interface IBasicSystemInfo {

        /// <summary>
        /// Get the LPI version of the server that's currently running.
        /// </summary>
        Version LPIVersion {
            get;
        }

        /// <summary>
        /// Gets the version of the hosting application.
        /// </summary>
        Version AppVersion {
            get;
        }

        /// <summary>
        /// Gets the name of the hosting application.
        /// </summary>
        string AppName {
            get;
        }
    }
}
