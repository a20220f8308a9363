/*
 * Internal counterpart of IClientTransport. Here Connect reports success as a bool, and only the
 * form of Execute that takes a timeout is offered.
 */
using System.Collections.Generic;

namespace TelvaLio.Services
{
    interface IClientImpl
    {
        bool Connect();
        IEnumerable<IServiceRecord> GetServices();
        IServiceRecord GetServiceOfType(string typeId);
        IServiceRecord GetService(string id);
        OperationResult Execute(IServiceRecord serviceRecord, string operationName, int timeout, params Parameter[] parameters);
        IDownloadModel Download(IServiceRecord serviceRecord, string operationName, IEnumerable<DataItem> items);
    }
}
