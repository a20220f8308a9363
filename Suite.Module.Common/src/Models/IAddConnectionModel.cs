/*
 * Contract for saving, listing and removing field device connections identified by IP address
 * strings.
 */
using System.Collections.Generic;

namespace Suite.Module.Common.Models
{
    public interface IAddConnectionModel
    {
        void SaveDevice(string ipAddress);
        IEnumerable<string> LoadDevices();
        void RemoveDevice(string ipAddress);
    }
}
