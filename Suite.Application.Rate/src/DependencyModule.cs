/*
 * Tells Ninject to resolve IRateApplicationService as RateApplicationService, with a new instance
 * per request by default.
 */
using Ninject.Modules;
using Suite.Application.Rate.Services;

namespace Suite.Application.Rate
{
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IRateApplicationService>().To<RateApplicationService>();
        }
    }
}
