using Ninject.Modules;
using Suite.Module.DataLogger.Models;
using Suite.Module.DataLogger.Services;

namespace Suite.Module.DataLogger
{
    /// <summary>
    /// Binds the model and service that DataLoggerViewModel and DataLoggerModel receive through
    /// their constructors.
    /// </summary>
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IDataLoggerModel>().To<DataLoggerModel>();
            Bind<IDataLoggerService>().To<DataLoggerService>();
        }
    }
}
