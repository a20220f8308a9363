using System;
using System.ComponentModel;
using SequenceTool.Models;
using TelvaLio.Services;

namespace SequenceTool.Services.TelvaLio.Clock
{
   /// <summary>
   /// Reads the target's clock and sets it to this computer's time, in a window of its own.
   /// Failures of the service are reported through the dialog service.
   /// </summary>
   public class Service : IService, INotifyPropertyChanged
   {
      private readonly IDialogService dialogService;
      private global::TelvaLio.Services.Clock.Client client;
      private DateTime? targetTime;

      public Service(IDialogService dialogService)
      {
         this.dialogService = dialogService;
      }

      /// <summary>
      /// The target's time when it was last read, or null when it couldn't be read.
      /// </summary>
      public DateTime? TargetTime
      {
         get { return targetTime; }
         private set
         {
            targetTime = value;
            if (PropertyChanged != null)
               PropertyChanged(this, new PropertyChangedEventArgs("TargetTime"));
         }
      }

      public event PropertyChangedEventHandler PropertyChanged;

      public void Start(IServiceEnvironment context)
      {
         Connect(context);
         ShowWindow();
      }

      /// <summary>
      /// Connects to the target's service and reads its time; a target without a supported
      /// clock service throws its TransportException or VersionException.
      /// </summary>
      public void Connect(IServiceEnvironment context)
      {
         client = new global::TelvaLio.Services.Clock.Client(context.TransportFactory);
         client.Connect(context.ServiceRecord.Id);
         Refresh();
      }

      public void Refresh()
      {
         try
         {
            TargetTime = client.GetCurrentTime();
         }
         catch (ServiceException)
         {
            TargetTime = null;
            dialogService.ReportServiceError();
         }
      }

      public void SetToLocalTime()
      {
         try
         {
            client.SetCurrentTime(DateTime.Now);
         }
         catch (ServiceException)
         {
            dialogService.ReportServiceError();
         }
         Refresh();
      }

      private void ShowWindow()
      {
         new MainWindow { DataContext = this }.ShowDialog();
      }
   }
}
