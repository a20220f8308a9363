/*
 * Ninject module that binds IDialogService to DialogService, so the kernel resolves each request
 * using Ninject's default transient scope.
 */
using TelvaLio.Services.Deployments;

using Ninject.Modules;

namespace SequenceTool.Services.TelvaLio.Deployments
{
   public class DependencyModule : NinjectModule
   {
      public override void Load()
      {
         Bind<IDialogService>().To<DialogService>();
      }
   }
}
