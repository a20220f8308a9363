/*
 * Dialog contract for the deployments service, covering error reports, yes/no confirmations, a
 * download view and a request for a download path.
 */
namespace SequenceTool.Services.TelvaLio.Deployments {
	using System.Collections.Generic;
	
	
	interface IDialogService {
		/// <summary>
		/// The message parameter defaults to null, so callers may omit it.
		/// </summary>
		void ReportServiceError(string message = null);
		void ReportDeploymentDeleted(string deploymentName);
		void ReportNameCollisionSelectionError(IEnumerable<string> names);
		void ReportNoSelectionError();
		void ReportInvalidDownloadPath();

		bool ConfirmOverwriteFiles(string[] overwritingFiles);
		bool ConfirmDelete(string deploymentName);
		bool ConfirmDeleteSelected();
		bool ConfirmCancelDownload();

		void ShowDownload(DownloadViewModel viewModel);

		string RequestDownloadPath();
	}
}
