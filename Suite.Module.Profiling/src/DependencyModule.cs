using Ninject.Modules;

using Suite.Module.Profiling.Models;
using Suite.Module.Profiling.Services;

namespace Suite.Module.Profiling
{
    /// <summary>
    /// Ninject bindings for this module. With no scope set, every request creates a new instance.
    /// The four view models of the profiling screens are one each, wired by the one coordinator
    /// that the profiling view (the module's entry) creates.
    /// </summary>
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<Interfaces.IProfilingModel>().To<ProfilingModel>();
            Bind<Interfaces.IVisualizeModel>().To<VisualizeModel>();
            Bind<Interfaces.IActivityModel>().To<ActivityModel>();
            Bind<IProfilingService>().To<ProfilingService>();
            Bind<ViewModels.MotorSettingsViewModel>().To<ViewModels.MotorSettingsViewModel>().InSingletonScope();
            Bind<ViewModels.ProfilingViewModel>().To<ViewModels.ProfilingViewModel>().InSingletonScope();
            Bind<ViewModels.VisualizeViewModel>().To<ViewModels.VisualizeViewModel>().InSingletonScope();
            Bind<ViewModels.ActivityViewModel>().To<ViewModels.ActivityViewModel>().InSingletonScope();
            Bind<ProfileExperiment>().To<ProfileExperiment>().InSingletonScope();
        }
    }
}
