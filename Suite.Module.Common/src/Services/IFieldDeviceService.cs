using System.Collections.Generic;

namespace Suite.Module.Common.Services
{
    /// <summary>
    /// Saves, lists and removes field device addresses in the common database.
    /// </summary>
    public interface IFieldDeviceService
    {
        void SaveFieldDevice(string ipAddress);
        IEnumerable<string> LoadDevices();
        void RemoveDevice(string ipAddress);
    }
}
