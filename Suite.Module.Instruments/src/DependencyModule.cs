using Ninject.Modules;
using Suite.Module.Instruments.Models;
using Suite.Module.Instruments.Services;

namespace Suite.Module.Instruments
{
    /// <summary>
    /// Binds the model and service that InstrumentsViewModel takes through its constructor.
    /// </summary>
    public class DependencyModule : NinjectModule
    {
        public override void Load()
        {
            Bind<IInstrumentsModel>().To<InstrumentsModel>();
            Bind<IInstrumentsService>().To<InstrumentsService>();
        }
    }
}
