using System;

namespace TelvaLio.Services
{
    /// <remarks>
    /// Service records are described by three attributes: a type, an identifier string
    /// and a version.
    /// </remarks>
    public interface IServiceRecord
    {
        /// <summary>
        /// Service type name, such as "daq" for the data acquisition client.
        /// </summary>
        string TypeId { get; }
        /// <summary>
        /// Identifies one service instance among those of the same type.
        /// </summary>
        string Id { get; }
        /// <summary>
        /// Gives the version of the service type which the remote service supports.
        /// </summary>
        Version ServiceVersion { get; }
    }
}
