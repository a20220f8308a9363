/*
 * Registers the device manager and infrastructure service with Ninject, so each interface resolves
 * to one shared instance within a kernel that loads this module.
 */
using Ninject.Modules;

using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Services;

namespace Suite.Infrastructure
{
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IDeviceManager>()
                .To<DeviceManager>()
                .InSingletonScope();

            Bind<IInfrastructureService>()
                .To<InfrastructureService>()
                .InSingletonScope();
        }
    }
}
