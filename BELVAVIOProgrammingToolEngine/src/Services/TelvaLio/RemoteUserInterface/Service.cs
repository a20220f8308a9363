/*
 * Opens the remote user interface window for the target address and blocks until the window is
 * closed, because ShowDialog is modal.
 */
using SequenceTool.Models;

namespace SequenceTool.Services.TelvaLio.RemoteUserInterface
{
   public class Service : IService
   {
      public void Start(IServiceEnvironment context)
      {
         var w = new MainWindow(context.TargetAddress);
         w.ShowDialog();
      }
   }
}
