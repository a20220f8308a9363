using System.Collections.Generic;

namespace TelvaLio.Services
{
    /// <summary>
    /// The "transport layer". Implementations should be able to communicate with
    /// the remote service via whatever IPC mechanism suits the problem.
    /// </summary>
    public interface IClientTransport
    {
        /// <summary>
        /// The timeout values are the TimeoutType members, 500 or 3000.
        /// </summary>
        void Connect(TimeoutType timeout);
        IEnumerable<IServiceRecord> GetServices();
        IServiceRecord GetServiceOfType(string typeId);
        IServiceRecord GetService(string id);
        /// <summary>
        /// This overload takes no timeout, so the implementation chooses the wait. The next
        /// overload passes one explicitly.
        /// </summary>
        OperationResult Execute(IServiceRecord serviceRecord, string operationName, params Parameter[] parameters);
        OperationResult Execute(IServiceRecord serviceRecord, string operationName, int timeout, params Parameter[] parameters);        
        IDownloadModel Download(IServiceRecord serviceRecord, string operationName, IEnumerable<DataItem> items);
        /// <summary>
        /// Tells whether Connect has succeeded on this instance.
        /// </summary>
        bool IsConnected { get; }
    }
}
