using Ninject.Modules;
using SequenceTool.Models;
using SequenceTool.ViewModels;

namespace SequenceTool
{
    /// <summary>
    /// Binds the models: one main model with its script interpreter, expression monitoring,
    /// expression suggestions and service manager for the whole application; and the view models
    /// of the main window and of its monitored expressions, one each.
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
            Bind<IMainViewModel>().To<MainViewModel>().InSingletonScope();
            Bind<IMonitoredExpressionsViewModel>().To<MonitoredExpressionsViewModel>().InSingletonScope();
        }
    }
}
