/*
 * Binds the clock's IDialogService to the message-box DialogService for Ninject.
 */
using Ninject.Modules;

namespace SequenceTool.Services.TelvaLio.Clock
{
   public class DependencyModule : NinjectModule
   {
      public override void Load()
      {
         Bind<IDialogService>().To<DialogService>();
      }
   }
}
