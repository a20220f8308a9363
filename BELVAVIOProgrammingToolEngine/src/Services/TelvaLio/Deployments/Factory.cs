using System.Windows.Media;
using SequenceTool.Models;

namespace SequenceTool.Services.TelvaLio.Deployments
{
   /// <summary>
   /// The data the target logged for its runs (TelvaLio service type "deployments"). It has no
   /// icon among the assets.
   /// </summary>
   public class Factory : IServiceFactory
   {
      public IService CreateService()
      {
         return new Service(DependencyResolver.Get<IDialogService>());
      }

      public string Id
      {
         get { return "deployments"; }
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
