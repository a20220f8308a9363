using System.Collections.Generic;
using Suite.Infrastructure;
using Suite.ServiceAgent;

namespace Suite.Application.Service
{
    /// <summary>
    /// IApplicationService
    /// </summary>
    public interface IApplicationService
    {

        /// <summary>
        /// Loads the devices.
        /// </summary>
        /// <param name="experimentId">The experiment identifier.</param>
        /// <returns></returns>
        IList<AppDaqDevice> LoadDevices(long experimentId);
    }
}
