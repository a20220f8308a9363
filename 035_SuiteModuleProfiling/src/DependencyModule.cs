using Ninject.Modules;

using Suite.Module.Profiling.Models;
using Suite.Module.Profiling.Services;

namespace Suite.Module.Profiling
{
    /// <summary>
    /// Ninject bindings for this module. With no scope set, every request creates a new instance.
    /// </summary>
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<Interfaces.IProfilingModel>().To<ProfilingModel>();
            Bind<Interfaces.IVisualizeModel>().To<VisualizeModel>();
            Bind<Interfaces.IActivityModel>().To<ActivityModel>();
            Bind<IProfilingService>().To<ProfilingService>();
        }
    }
}
