/*
 * Saves, lists and removes field device IP addresses by passing each call straight to the injected
 * IFieldDeviceService; that service is the only state it keeps.
 */
using System.Collections.Generic;
using Suite.Module.Common.Services;

namespace Suite.Module.Common.Models
{
    public class AddConnectionModel : IAddConnectionModel
    {
        private IFieldDeviceService _service;

        public AddConnectionModel(IFieldDeviceService service)
        {
            _service = service;
        }


        public void SaveDevice(string ipAddress)
        {
            _service.SaveFieldDevice(ipAddress);
        }


        public IEnumerable<string> LoadDevices()
        {
            // With FieldDeviceService this is an already materialised list, so it can be
            // enumerated after the database context is gone.
            return _service.LoadDevices();
        }

        public void RemoveDevice(string ipAddress)
        {
            _service.RemoveDevice(ipAddress);
        }
    }
}
