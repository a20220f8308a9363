using Ninject.Modules;
using Suite.Module.RateExperiment.Models;
using Suite.Module.RateExperiment.Services;
using Suite.Module.RateExperiment.ViewModels;

namespace Suite.Module.RateExperiment
{
    public class DependencyModule : NinjectModule
    {
        /// <summary>
        /// The services and models take Ninject's default transient scope, a new instance on every
        /// resolve; the coordinator and its comparison view models are singletons.
        /// </summary>
        public override void Load()
        {
            // services
            Bind<IRateExperimentService>().To<RateExperimentService>();

            // model
            Bind<IChamberModel>().To<ChamberModel>();
            Bind<IRatesBetweenModel>().To<RatesBetweenModel>();
            Bind<IRatesWithinModel>().To<RatesWithinModel>();

            // coordinator, made by the experiment pane or the first comparison view opened, with its view models
            Bind<IRateExperiment>().To<Models.RateExperiment>().InSingletonScope();
            Bind<RatesWithinViewModel>().To<RatesWithinViewModel>().InSingletonScope();
            Bind<RatesBetweenViewModel>().To<RatesBetweenViewModel>().InSingletonScope();
            Bind<RateVSConcentrationViewModel>().To<RateVSConcentrationViewModel>().InSingletonScope();
        }
    }
}
