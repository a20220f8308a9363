/*
 * Stores, lists and deletes field device IP addresses in the common database, each method opening
 * and disposing its own context so nothing is kept between calls.
 */
using Suite.ServiceAgent;
using System.Collections.Generic;
using System.Linq;
using Suite.Infrastructure;
using Suite.Utilities;

namespace Suite.Module.Common.Services
{
    public class FieldDeviceService : IFieldDeviceService
    {
        public void SaveFieldDevice(string ipAddress)
        {
            using (var dbContext = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // The IP is not checked against existing rows before the insert.
                var fieldDevice = new FieldDevice();
                fieldDevice.Ip = ipAddress;
                dbContext.FieldDevices.Add(fieldDevice);
                dbContext.SaveChanges();
            }
        }

        public IEnumerable<string> LoadDevices()
        {
            using (var dbContext = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // ToList runs the query while the context is still open; a deferred query returned
                // from here could not be enumerated after the using block disposes it.
                var devices = dbContext.FieldDevices.Select(dev => dev.Ip).ToList();
                return devices;
            }
        }

        public void RemoveDevice(string ipAddress)
        {
            using (var dbContext = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // Only the first match is removed; with no match, device is null and nothing is
                // removed.
                var device = dbContext.FieldDevices.Where(dev => dev.Ip == ipAddress).FirstOrDefault();
                if (device == null)
                {
                    return;
                }
                // Remove only marks the entity; SaveChanges issues the delete.
                dbContext.FieldDevices.Remove(device);
                dbContext.SaveChanges();
            }
        }
    }
}
