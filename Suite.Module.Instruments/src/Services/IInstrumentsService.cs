/*
 * Persists an experiment's device list, keyed by experiment id.
 */
using System.Collections.Generic;
using Suite.Infrastructure;

namespace Suite.Module.Instruments.Services
{
    public interface IInstrumentsService
    {
        void SaveDevices(long experimentId, IList<AppDaqDevice> devices);
    }
}
