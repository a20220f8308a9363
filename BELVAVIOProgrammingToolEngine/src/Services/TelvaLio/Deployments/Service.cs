using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SequenceTool.Models;
using TelvaLio.Services;
using TelvaLio.Services.Deployments;

namespace SequenceTool.Services.TelvaLio.Deployments
{
   /// <summary>
   /// Lists the deployments (logged run data) stored on the target, deletes the selected ones and
   /// downloads their files into a folder, one subfolder per deployment, in a window of its own.
   /// </summary>
   public class Service : IService
   {
      private readonly IDialogService dialogService;
      private Client client;

      internal Service(IDialogService dialogService)
      {
         this.dialogService = dialogService;
         Deployments = new ObservableCollection<DeploymentViewModel>();
      }

      internal ObservableCollection<DeploymentViewModel> Deployments { get; private set; }

      public void Start(IServiceEnvironment context)
      {
         Connect(context);
         ShowWindow();
      }

      /// <summary>
      /// Connects to the target's service and lists its deployments; a target without a
      /// supported deployments service throws its TransportException or VersionException.
      /// </summary>
      public void Connect(IServiceEnvironment context)
      {
         client = new Client(context.TransportFactory);
         client.Connect(context.ServiceRecord.Id);
         Refresh();
      }

      public void Refresh()
      {
         Deployments.Clear();
         try
         {
            foreach (var record in client.List().OrderByDescending(d => d.Timestamp))
               Deployments.Add(new DeploymentViewModel(record));
         }
         catch (ServiceException e)
         {
            dialogService.ReportServiceError(e.Message);
         }
      }

      public void DeleteSelected()
      {
         var selected = Selected();
         if (selected.Count == 0)
         {
            dialogService.ReportNoSelectionError();
            return;
         }
         if (!(selected.Count == 1 ? dialogService.ConfirmDelete(selected[0].Name) : dialogService.ConfirmDeleteSelected()))
            return;
         try
         {
            foreach (var deployment in selected)
            {
               client.Delete(deployment.Model);
               if (selected.Count == 1)
                  dialogService.ReportDeploymentDeleted(deployment.Name);
            }
         }
         catch (ServiceException e)
         {
            dialogService.ReportServiceError(e.Message);
         }
         Refresh();
      }

      /// <summary>
      /// Deployments that would share a download folder (same name and time) can't be downloaded
      /// together; files that exist already are overwritten only when the user agrees.
      /// </summary>
      public void DownloadSelected()
      {
         var selected = Selected();
         if (selected.Count == 0)
         {
            dialogService.ReportNoSelectionError();
            return;
         }
         var collisions = selected.GroupBy(d => Client.GetSpecificDownloadPath(d.Model, string.Empty)).Where(g => g.Count() > 1).Select(g => g.First().Name).ToList();
         if (collisions.Count != 0)
         {
            dialogService.ReportNameCollisionSelectionError(collisions);
            return;
         }
         var path = dialogService.RequestDownloadPath();
         if (path == null)
            return;
         if (!Directory.Exists(path))
         {
            dialogService.ReportInvalidDownloadPath();
            return;
         }
         IDownloadModel download;
         try
         {
            download = client.DownloadAll(selected.Select(d => d.Model), path);
         }
         catch (ServiceException e)
         {
            dialogService.ReportServiceError(e.Message);
            return;
         }
         if (download == null)
            return;
         var overwriting = download.OverwritingItems.Select(i => i.LocalFilename).ToArray();
         if (overwriting.Length != 0 && !dialogService.ConfirmOverwriteFiles(overwriting))
            return;
         var viewModel = new DownloadViewModel(download, dialogService);
         download.Start();
         dialogService.ShowDownload(viewModel);
      }

      private IList<DeploymentViewModel> Selected()
      {
         return Deployments.Where(d => d.IsSelected).ToList();
      }

      private void ShowWindow()
      {
         new MainWindow { DataContext = this }.ShowDialog();
      }
   }
}
