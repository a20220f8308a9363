/*
 * Keeps factories keyed by service type id and a cached list of the target's service records,
 * filtered to the ids that have a factory. The cache fills on the first read of Services while
 * connected and is dropped on every main-model state change, so a new connection reads the list
 * again. Title, icon and starting all look up the record's factory by type id. A started service
 * receives a ServiceEnvironment that bundles its record, its instance, a new HTTP transport
 * factory and the project's target address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using log4net;
using TelvaLio.Services;

namespace SequenceTool.Models
{
    /// <summary>
    /// The services of the connected target that a registered factory can start: the target's
    /// TelvaLio service list (read once per connection) whose type ids match a factory's id.
    /// A started service gets the target address and a transport factory for it.
    /// </summary>
    internal class ServiceManager : IServiceManager
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IMainModel mainModel;
        private readonly Dictionary<string, IServiceFactory> factories = new Dictionary<string, IServiceFactory>();
        private IList<IServiceRecord> services;

        public ServiceManager(IMainModel mainModel)
        {
            this.mainModel = mainModel;
            // Any state change, including a disconnect or a reconnect, drops the cached list, so
            // the next read of Services asks the target again.
            mainModel.StateChanged += (sender, e) => services = null;
        }

        public void RegisterService(IServiceFactory factory)
        {
            // Dictionary.Add throws an ArgumentException when a factory with the same id is
            // already registered.
            factories.Add(factory.Id, factory);
        }

        public IEnumerable<IServiceRecord> Services
        {
            get
            {
                // Returns early while not connected, without touching or filling the cache.
                if (mainModel.ConnectionState != ConnectionState.Connected)
                    return Enumerable.Empty<IServiceRecord>();
                if (services == null)
                    services = ReadServices().Where(s => factories.ContainsKey(s.TypeId)).ToList();
                return services;
            }
        }

        /// <summary>
        /// Starts the service; a service that can't reach or doesn't support the target's service
        /// throws its TransportException or VersionException.
        /// </summary>
        public void StartService(IServiceRecord service)
        {
            // The indexer throws a KeyNotFoundException for a type id that has no factory. Records
            // from Services always have one.
            var instance = factories[service.TypeId].CreateService();
            // Each start builds a new HTTP transport factory for the project's current target
            // address.
            instance.Start(new ServiceEnvironment(service, instance, TransportFactories.CreateForHttp(mainModel.Project.TargetAddress), mainModel.Project.TargetAddress));
        }

        public string GetServiceTitle(IServiceRecord service)
        {
            return factories[service.TypeId].Title;
        }

        public ImageSource GetServiceIcon(IServiceRecord service)
        {
            return factories[service.TypeId].Icon;
        }

        private IEnumerable<IServiceRecord> ReadServices()
        {
            try
            {
                // The transport connects with the short timeout before the service list is
                // requested.
                var transport = TransportFactories.CreateForHttp(mainModel.Project.TargetAddress).CreateInstance();
                transport.Connect(TimeoutType.ShortTimeout);
                return transport.GetServices();
            }
            catch (ServiceException e)
            {
                log.Warn("Unable to read the target's services", e);
                return Enumerable.Empty<IServiceRecord>();
            }
        }

        /// <summary>
        /// An immutable bundle that is handed to IService.Start, with all four values fixed at
        /// construction.
        /// </summary>
        private class ServiceEnvironment : IServiceEnvironment
        {
            public ServiceEnvironment(IServiceRecord serviceRecord, IService serviceInstance, IClientTransportFactory transportFactory, string targetAddress)
            {
                ServiceRecord = serviceRecord;
                ServiceInstance = serviceInstance;
                TransportFactory = transportFactory;
                TargetAddress = targetAddress;
            }

            public IServiceRecord ServiceRecord { get; private set; }

            public IService ServiceInstance { get; private set; }

            public IClientTransportFactory TransportFactory { get; private set; }

            public string TargetAddress { get; private set; }
        }
    }
}
