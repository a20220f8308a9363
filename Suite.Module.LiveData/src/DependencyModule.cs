/*
 * Registers Ninject bindings so that requests for the live-data model and service interfaces
 * resolve to their concrete classes.
 */
using System.Windows;
using Ninject.Modules;
using Suite.Module.LiveData.Models;
using Suite.Module.LiveData.Services;

namespace Suite.Module.LiveData
{
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<ILiveDataModel>().To<LiveDataModel>();
            Bind<ILiveDataService>().To<LiveDataService>();
            }
    }
}
