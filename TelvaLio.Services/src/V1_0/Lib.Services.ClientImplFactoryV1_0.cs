/*
 * Decides whether the V1.0 client implementation can talk to a given server and creates it. The
 * serializer version must equal 1.0.0 exactly, and the server version must lie from 1.0.0 up to
 * but not including 2.0.0. CreateInstance only constructs the object and opens no connection.
 */
using System;


namespace TelvaLio.Services.V1_0 {

    /// <summary>
    /// A factory for creating V1.0 service IClientImpl instances.
    /// </summary>
    class Factory : AClientImplFactory {
        /// <summary>
        /// Determine if the specified versions are supported by this implementation
        /// </summary>
        /// <param name="serializerVersion">the serializer version</param>
        /// <param name="serverVersion">the server version</param>
        /// <returns>
        /// true if the specified serializer version and ranged server version are supported, false if not
        /// </returns>
        public override bool IsSupportedVersions(Version serializerVersion, Version serverVersion) {
            bool supported = false;
            // System.Version compares missing components as lower. So "1.0" parsed with no build
            // number is less than 1.0.0 and is rejected here, as is 1.0.1.
            if (serializerVersion.CompareTo(ClientImpl.COMPATIBLE_SERIALIZER_VERSION) == 0) {
                // For example, server 1.5.0 is supported, while 2.0.0 and 0.9.0 are not.
                supported = serverVersion.CompareTo(ClientImpl.MIN_SERVER_VERSION) >= 0 && serverVersion.CompareTo(ClientImpl.MAX_SERVER_VERSION) < 0;
            }
            return supported;
        }
        
        /// <summary>
        /// Create a client implementation instance.
        /// </summary>
        /// <param name="host">the Telvalio host</param>
        /// <param name="port">the Telvalio port</param>
        /// <param name="serializerVersion">the serializer version to use</param>
        /// <param name="serverVersion">the remote server version</param>
        /// <returns>
        /// A IClientImpl instance.
        /// </returns>
        public override IClientImpl CreateInstance(string host, int port, Version serializerVersion, Version serverVersion) {
            // ClientImpl keeps the host, port and server version. The serializer version is
            // accepted but not stored.
            return new ClientImpl(host, port, serializerVersion, serverVersion);
        }
    }
}
