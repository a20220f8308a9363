using Ninject.Modules;
using SequenceTool.Models;

namespace SequenceTool
{
    /// <summary>
    /// Binds the models: one main model with its script interpreter, expression monitoring,
    /// expression suggestions and service manager for the whole application.
    /// </summary>
    public class MainDependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IMainModel>().To<MainModel>().InSingletonScope();
            Bind<IScriptInterpreterModel>().To<ScriptInterpreterModel>().InSingletonScope();
            Bind<IInternalMonitoredExpressionsModel>().To<MonitoredExpressionsModel>().InSingletonScope();
            Bind<IExpressionModel>().To<ExpressionModel>().InSingletonScope();
            Bind<IServiceManager>().To<ServiceManager>().InSingletonScope();
        }
    }
}
