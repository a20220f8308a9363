/*
 * Backs the export options window, where the user picks CSV or OpenXml. ExportCommand then asks
 * for a target folder or file, runs the model's export inside a busy dialog and reports
 * completion. Both commands end by setting DialogResult, which raises a property change for the
 * view.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Input;
using Microsoft.Win32;
using Suite.Foundation;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Export.Models;
using Suite.Utilities.BusyDialog;
using Suite.Utilities.SelfClosingDialog;
using Suite.Utilities.ViewModel;
using WPFFolderBrowser;


namespace Suite.Module.Export.ViewModels
{
	public class ExportOptionViewModel : ViewModelBase
	{
		private bool? _dialogResult;
		private readonly AExportModel _model;

		public ExportOptionViewModel(AExportModel model)
		{
			this.ExportCommand = new RelayCommand(param => ApplyExport());
			this.CloseWindowCommand = new RelayCommand(param => Close());

			_model = model;
		}

		private void ApplyExport()
		{
			this.Export();
			// Set even when the user cancelled the folder or file dialog, so the options window
			// gets a result either way.
			this.DialogResult = true;
		}

		private void Close()
		{
			this.DialogResult = false;
		}


		public bool? DialogResult
		{
			get { return _dialogResult; }
			set
			{
				_dialogResult = value;
				this.OnPropertyChanged(() => this.DialogResult);
			}
		}

		/// <summary>
		/// OpenXml is the default format, and ExportAsCsv starts false.
		/// </summary>
		private bool _exportAsOpenXml = true;
		public bool ExportAsCsv { get; set; }
		public bool ExportAsOpenXml
		{
			get { return _exportAsOpenXml; }
			set { _exportAsOpenXml = value; }
		}

		public ICommand ExportCommand { get; private set; }
		public ICommand CloseWindowCommand { get; private set; }


		private void Export()
		{
			Action<BackgroundWorker> action = null;
			// CSV wins when both flags are set. With neither set, nothing is exported.
			if (ExportAsCsv)
			{
				action = CreateCsvAction();
			}
			else if (ExportAsOpenXml)
			{
				action = CreateExcelAction();
			}

			if (action != null)
			{
				// Sets the invariant culture on the calling thread before the export runs.
				Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
				DialogResult = true;
				// BusyDialog.Execute receives the export as an action that takes a
				// BackgroundWorker. The lambdas built below ignore that argument.
				BusyDialog.Execute(null, "Exporting data...", action);
				// Follows the busy dialog with a short confirmation message.
				new SelfClosingDialog("Export finished.", "The experiment was successfully exported.", 2500, true).ShowDialog();
			}
		}

		private Action<BackgroundWorker> CreateCsvAction()
		{
			var folderDialog = new WPFFolderBrowserDialog("Choose folder to place experiments");
			folderDialog.InitialDirectory = ApplicationConstants.DocumentsDatabaseFolder;
			bool? result = folderDialog.ShowDialog();

			if (result == true)
			{
				var path = folderDialog.FileName;

				// The chosen folder is created if missing, because CsvExportWriter writes one file
				// per section group into it.
				if (Directory.Exists(path) == false)
				{
					Directory.CreateDirectory(path);
				}

				return bw => _model.ExportCsv(path);
			}

			return null; // user clicked cancel
		}

		private Action<BackgroundWorker> CreateExcelAction()
		{
			var dialog = new SaveFileDialog
			{
				InitialDirectory = ApplicationConstants.DocumentsDatabaseFolder,
				Filter = "Excel Worksheet (*.xlsx)|*.xlsx"
			};

			bool? result = dialog.ShowDialog();

			if (result == true)
			{
				var path = dialog.FileName;
				// The lambda captures path, so the export writes to the file chosen here.
				return bw => _model.ExportOpenXml(path);
			}

			return null; // user clicked cancel
		}
	}
}
