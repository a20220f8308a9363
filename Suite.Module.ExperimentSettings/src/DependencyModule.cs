/*
 * Ninject bindings for this module: the settings model and settings service interfaces each
 * resolve to their concrete class.
 */
using Ninject.Modules;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.ExperimentSettings.Services;

namespace Suite.Module.ExperimentSettings
{
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IRateExperimentSettingsModel>().To<RateExperimentSettingsModel>();
            Bind<IExperimentSettingsService>().To<ExperimentSettingsService>();
        }
    }
}
