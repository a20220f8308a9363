/*
 * Registers the Ninject bindings for the slope experiment module, so the kernel resolves each
 * model and service interface to its concrete class.
 */
using Ninject.Modules;
using Suite.Module.SlopeExperiment.Models;
using Suite.Module.SlopeExperiment.Services;

namespace Suite.Module.SlopeExperiment
{
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ISlopeExperimentModel>().To<SlopeExperimentModel>();
            Bind<ISlopeExperimentService>().To<SlopeExperimentService>();
            Bind<IMeasureModel>().To<MeasureModel>();
            Bind<IOverviewModel>().To<OverviewModel>();
            Bind<ISettingsModel>().To<SettingsModel>();
        }
    }
}
