/*
 * Ninject module mapping both sensor model interfaces to their concrete classes under Ninject's
 * default transient scope.
 */
using Ninject.Modules;
using Suite.Module.Sensors.Models;

namespace Suite.Module.Sensors
{
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ISensorsModel>().To<SensorsModel>();
            Bind<IMultiSensorsModel>().To<MultiSensorsModel>();
        }
    }
}
