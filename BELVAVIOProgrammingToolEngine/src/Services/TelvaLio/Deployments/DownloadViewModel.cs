using System.ComponentModel;
using TelvaLio.Services;

namespace SequenceTool.Services.TelvaLio.Deployments
{
   /// <summary>
   /// The progress of a download of deployment files: its state, the percentage received, and
   /// the item being downloaded. Cancelling asks the user first.
   /// </summary>
   internal class DownloadViewModel : INotifyPropertyChanged
   {
      private readonly IDownloadModel model;
      private readonly IDialogService dialogService;

      public DownloadViewModel(IDownloadModel model, IDialogService dialogService)
      {
         this.model = model;
         this.dialogService = dialogService;
         model.StateChanged += (sender, e) => OnPropertyChanged("State");
         model.ProgressChanged += (sender, e) =>
         {
            Progress = e.Progress;
            OnPropertyChanged("Progress");
         };
         model.DataItemChanged += (sender, e) =>
         {
            CurrentItem = e.DataItem.Title;
            OnPropertyChanged("CurrentItem");
         };
      }

      public DownloadModelState State
      {
         get { return model.State; }
      }

      public int Progress { get; private set; }

      public string CurrentItem { get; private set; }

      public int ItemCount
      {
         get { return model.ItemCount; }
      }

      public event PropertyChangedEventHandler PropertyChanged;

      /// <summary>
      /// False when the user chose to go on downloading.
      /// </summary>
      public bool Cancel()
      {
         if (model.State != DownloadModelState.Downloading || !dialogService.ConfirmCancelDownload())
            return false;
         model.Cancel();
         return true;
      }

      private void OnPropertyChanged(string propertyName)
      {
         if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
   }
}
