/*
 * Registers the Common module's Ninject bindings, mapping the connection model and field device
 * service interfaces to their concrete implementations.
 */
using Suite.Module.Common.Models;
using Suite.Module.Common.Services;
using Ninject.Modules;

namespace Suite.Module.Common
{
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            //Models
            Bind<IAddConnectionModel>().To<AddConnectionModel>();

            //Services
            Bind<IFieldDeviceService>().To<FieldDeviceService>();
        }
    }
}
