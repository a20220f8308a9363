using System.Windows.Media;
using SequenceTool.Models;

namespace SequenceTool.Services.TelvaLio.Clock
{
   /// <summary>
   /// The target's clock (TelvaLio service type "clock"). It has no icon among the assets.
   /// </summary>
   public class Factory : IServiceFactory
   {
      public IService CreateService()
      {
         return new Service(DependencyResolver.Get<IDialogService>());
      }

      public string Id
      {
         get { return "clock"; }
      }

      public string Title
      {
         get { return Constants.TITLE; }
      }

      public ImageSource Icon
      {
         get { return null; }
      }
   }
}
