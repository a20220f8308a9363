/*
 * Registers the motors model and service with Ninject, so each request for either interface
 * resolves to its concrete class.
 */
using Ninject;
using Ninject.Modules;
using Suite.Module.Motors.Models;
using Suite.Module.Motors.Services;

namespace Suite.Module.Motors
{
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IMotorsModel>().To<MotorsModel>();
            Bind<IMotorsService>().To<MotorsService>();
        }
    }
}
