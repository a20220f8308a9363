using Suite.Application.Service;

namespace Suite.Application
{
    using Ninject.Modules;

    /// <summary>
    /// Ninject binds with transient scope when none is given, so each resolve of
    /// IApplicationService creates a new ApplicationService.
    /// </summary>
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IApplicationService>().To<ApplicationService>();
        }
    }
}
