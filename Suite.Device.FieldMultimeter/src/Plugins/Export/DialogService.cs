/*
 * Provides the export plugin's user dialogs: a folder picker, alerts for completion, failure,
 * service errors and an empty sensor selection, and a progress dialog that runs the export work.
 * ReporterExportProgress passes the caller's action a ProgressDialogData built from the dialog's
 * BackgroundWorker. The action can then report progress and check for cancellation without
 * touching the worker. ProgressReporter adapts a plain delegate to IProgressReporter for this
 * purpose.
 */
using System.Windows;
using Suite.Utilities.Progressdialog;
using System;
using System.ComponentModel;


namespace Suite.Device.FieldMultimeter.Plugins.Export
{
	
	internal class DialogService : IDialogService
	{
		public void ReportServiceError()
		{
			
            MessageBox.Show("Unable to communicate with remote service");
		}

		/// <summary>
		/// Returns null when the dialog closes without OK, which signals that no folder was chosen.
		/// </summary>
		public string PromptForOutputFolderPath()
		{
            string outputFolder = null;

            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "Select download folder";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                outputFolder = dialog.SelectedPath;
            
            return outputFolder;
		}

		public void ReportCompleted()
		{
            Telerik.Windows.Controls.RadWindow.Alert(
                new Telerik.Windows.Controls.DialogParameters()
                {
                    Content = "Export completed successfully",
                    Header = "Completed",
                });
		}

		public void ReportFailed()
		{
		  
            Telerik.Windows.Controls.RadWindow.Alert(
                new Telerik.Windows.Controls.DialogParameters()
                {
                    Content = "Error during export",
                    Header = "Failed",
                });
		}

        public void ReportNoSensorsSelected()
        {

            Telerik.Windows.Controls.RadWindow.Alert(
                new Telerik.Windows.Controls.DialogParameters()
                {
                    Content = "No sensors selected",
                    Header = "Error",
                });
        }

		/// <summary>
		/// The caller's action runs inside the lambda given to ProgressDialog.Execute.
		/// </summary>
		public void ReporterExportProgress(Action<ProgressDialogData> action)
		{
			ProgressDialogSettings progressDialogSettings = new ProgressDialogSettings(true, true, false);
			ProgressDialog.Execute(
				null,
				"Exporting",
				(BackgroundWorker bw) =>
				{
					// Each Report call passes its integer straight to bw.ReportProgress.
					ProgressReporter progressReporter = new ProgressReporter((value) => bw.ReportProgress(value));
					// Holds a delegate that reads bw.CancellationPending when invoked, not a value
					// captured at this point.
					ValueWrapper<bool> isCancelledFlag = new ValueWrapper<bool>(() => bw.CancellationPending);

					ProgressDialogData progressDialogData = new ProgressDialogData(progressReporter, isCancelledFlag);

					action(progressDialogData);
				},
				progressDialogSettings);

		}
	}

	internal class ProgressReporter : IProgressReporter
	{
		public delegate void Reporter(int value);
		private Reporter reporter_;

		public ProgressReporter(Reporter reporter)
		{
			reporter_ = reporter;
		}

		public void Report(int value)
		{
			reporter_(value);
		}

	}

	/// <summary>
	/// Carries the reporter and cancel flag to the export action.
	/// </summary>
	internal struct ProgressDialogData
	{
		public ProgressDialogData(IProgressReporter progressReporter, ValueWrapper<bool> isCancelledFlag)
		{
			ProgressReporter = progressReporter;
			IsCancelledFlag = isCancelledFlag;
		}

		public IProgressReporter ProgressReporter { get; set; }
		public ValueWrapper<bool> IsCancelledFlag { get; set; }
	}
}
