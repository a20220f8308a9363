using Ninject.Modules;
using Suite.Module.ProjectExplorer.Models;
using Suite.Module.ProjectExplorer.Services;

namespace Suite.Module.ProjectExplorer
{
    /// <summary>
    /// Binds the model and service that ProjectExplorerViewModel takes through its constructor.
    /// </summary>
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IProjectExplorerModel>().To<ProjectExplorerModel>();
            Bind<IProjectExplorerService>().To<ProjectExplorerService>();
        }
    }
}
