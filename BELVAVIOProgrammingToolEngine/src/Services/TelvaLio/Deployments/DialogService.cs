/*
 * Puts the deployments service's dialogs on shared CommonDialogs message boxes, a WinForms folder
 * browser and a code-built progress window. Confirmations return true only for a Yes answer. The
 * progress window binds to the download view model's CurrentItem and Progress, and it watches the
 * view model's State both to refuse closing while downloading and to close itself once the
 * download ends.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SequenceTool.Controls;
using TelvaLio.Services;

namespace SequenceTool.Services.TelvaLio.Deployments
{
   /// <summary>
   /// The deployments service's confirmations and reports as message boxes, the download
   /// folder through the folder browser, and a download's progress in a small window that
   /// closes when the download ends; closing it first asks to cancel the download.
   /// </summary>
   internal class DialogService : IDialogService
   {
      public void ReportServiceError(string message = null)
      {
         // A null message fills the placeholder with nothing, so only the fixed sentence shows.
         CommonDialogs.ShowError("The target's deployment data service failed. {0}", message ?? string.Empty);
      }

      public void ReportDeploymentDeleted(string deploymentName)
      {
         CommonDialogs.ShowInformation("The deployment {0} was deleted.", deploymentName);
      }

      public void ReportNameCollisionSelectionError(IEnumerable<string> names)
      {
         CommonDialogs.ShowError("These deployments would be downloaded into the same folder: {0}", string.Join(", ", names));
      }

      public void ReportNoSelectionError()
      {
         CommonDialogs.ShowError("Select one or more deployments first.");
      }

      public void ReportInvalidDownloadPath()
      {
         CommonDialogs.ShowError("The download folder does not exist.");
      }

      public bool ConfirmOverwriteFiles(string[] overwritingFiles)
      {
         // Each file path is put on its own line between the question's two lines.
         return CommonDialogs.ShowConfirmation("These files exist already and will be overwritten:\n{0}\nGo on?", string.Join("\n", overwritingFiles)) == MessageBoxResult.Yes;
      }

      public bool ConfirmDelete(string deploymentName)
      {
         return CommonDialogs.ShowConfirmation("Delete the deployment {0} from the target?", deploymentName) == MessageBoxResult.Yes;
      }

      public bool ConfirmDeleteSelected()
      {
         return CommonDialogs.ShowConfirmation("Delete the selected deployments from the target?") == MessageBoxResult.Yes;
      }

      public bool ConfirmCancelDownload()
      {
         return CommonDialogs.ShowConfirmation("Cancel the download?") == MessageBoxResult.Yes;
      }

      public void ShowDownload(DownloadViewModel viewModel)
      {
         // When no download is running, nothing is shown and the method returns at once.
         if (viewModel.State != DownloadModelState.Downloading)
            return;
         TextBlock item = new TextBlock();
         // The bindings have no explicit source, so they resolve against the window's DataContext,
         // which is the download view model.
         item.SetBinding(TextBlock.TextProperty, new Binding("CurrentItem"));
         // Maximum is 100, so Progress is read as a percentage.
         ProgressBar progress = new ProgressBar { Height = 16, Width = 320, Maximum = 100 };
         progress.SetBinding(ProgressBar.ValueProperty, new Binding("Progress"));
         Window window = new Window
         {
            Title = "Downloading",
            DataContext = viewModel,
            Content = new StackPanel { Margin = new Thickness(16), Children = { item, progress } },
            SizeToContent = SizeToContent.WidthAndHeight,
            ResizeMode = ResizeMode.NoResize,
            WindowStartupLocation = WindowStartupLocation.CenterScreen
         };
         // While downloading, closing is refused unless Cancel() returns true. Because &&
         // short-circuits, Cancel() is never called once the download has ended, and the window
         // then closes freely.
         window.Closing += (sender, e) => e.Cancel = viewModel.State == DownloadModelState.Downloading && !viewModel.Cancel();
         viewModel.PropertyChanged += (sender, e) =>
         {
            // Reacts only to State leaving Downloading. The IsVisible check keeps a later state
            // change from closing a window that has already closed.
            if (e.PropertyName == "State" && viewModel.State != DownloadModelState.Downloading && window.IsVisible)
               window.Close();
         };
         // ShowDialog blocks until the window closes, either by the user with the cancel accepted
         // or by the state handler above.
         window.ShowDialog();
      }

      public string RequestDownloadPath()
      {
         using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog { Description = "Download the deployments into" })
         {
            // Returns null when the user dismisses the browser instead of choosing OK.
            return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
         }
      }
   }
}
