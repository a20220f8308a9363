/*
 * Describes the remote user interface service (TelvaLio service type "vnc") and creates a new
 * Service on each CreateService call.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SequenceTool.Models;

namespace SequenceTool.Services.TelvaLio.RemoteUserInterface
{
   public class Factory : IServiceFactory
   {
      private static readonly ImageSource ICON;

      /// <summary>
      /// Loaded once from the engine assembly's resources, so every factory and every Icon call
      /// returns the same image.
      /// </summary>
      static Factory()
      {
         ICON = new BitmapImage(new Uri("pack://application:,,,/BELVAVIOProgrammingToolEngine;component/Services/TelvaLio/RemoteUserInterface/Assets/Icon.png"));
      }

      public IService CreateService()
      {
         return new Service();
      }

      public string Id
      {
         // Identifies this service; changing it may break lookups by id.
         get { return "vnc"; }
      }

      public string Title
      {
         get { return Constants.TITLE; }
      }

      public ImageSource Icon
      {
         get { return ICON; }
      }
   }
}
