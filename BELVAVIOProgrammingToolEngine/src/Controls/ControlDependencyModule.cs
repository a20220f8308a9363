/*
 * Ninject module mapping both dialog service interfaces to their implementations; Ninject's
 * default transient scope creates one per request.
 */
using Ninject.Modules;
using SequenceTool.ViewModels;

namespace SequenceTool.Controls
{
    public class ControlDependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IMainDialogService>().To<MainDialogService>();
            Bind<IMonitorDialogService>().To<MonitorDialogService>();
        }
    }
}
