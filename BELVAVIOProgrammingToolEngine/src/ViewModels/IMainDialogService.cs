/*
 * Dialog contract for the main view model. It opens dialogs for configuring, timing and deploying
 * sequences, asks yes/no questions, reports outcomes and errors, and requests file paths.
 * Confirmations return bool. The nullable-bool confirmations add a third answer, and path requests
 * return a string. NextAction is a parameterless callback that a dialog can be handed.
 */
namespace SequenceTool.ViewModels {
	using System;
	using SequenceTool.Models;

	public delegate void NextAction();

	public interface IMainDialogService {
		/// <summary>
		/// next defaults to null, so callers that need no follow-up step may omit it.
		/// </summary>
		void ConfigureDeployment(NextAction next = null);
		void TimeDeployment();
		void ControlTarget();
		void DeploySequence();
		void ManageDeployedSequences();
		void PreviewProject(ProjectPreviewViewModel viewModel);
		void AddProjectItem(ProjectItemType itemType);
		void EditProjectItem(ProjectItemType itemType, string name);
		bool ConfirmToolSetDiff();
		bool ConfirmOpenInvalidConfiguration();
		bool ConfirmSaveIncompleteConfiguration();
		bool ConfirmRemoveItem(string name);
		bool ConfirmRunDeployedSequenceOnTarget(string name);
		/// <summary>
		/// Returns bool? rather than bool, so callers must treat null as a third outcome besides
		/// true and false.
		/// </summary>
		bool? ConfirmReplaceDeployedSequence(string name);
		bool ConfirmDeleteDeployedSequence(string name);
		void ReportServiceStartError(string title);
		void ReportAncientService(string title);
		void ReportFuturisticService(string title);
		void ReportUnsupportedServiceVersion(string title);
		void ReportDeploySequenceToTargetSuccess();
		void ReportDeploySequenceToTargetError();
		void ReportConnectionError(Exception e);
		void ReportInvalidTargetAddress(string targetAddress);
		void ReportConnecting(string targetAddress, ITask task);
		void ReportMissingConfigurationSchema();
		void ReportCheckSequenceNoErrors();
		void ReportCheckSequenceErrors();
		void ReportInvalidDeploymentConfiguration();
		void ReportUnsupportedProjectVersion(string name);
		void ReportInvalidProject(string name);
		void ReportProjectLoadFailed(string projectPath);
		void ReportProjectSaveSuccess(string projectPath);
		void ReportProjectSaveFailed(string projectPath);
		void ReportDeployedSequenceDeleted(string name);
		void ReportDeployedSequenceGoneOrLocked(string name);
		void ReportDeployedSequenceProjectMissing(string name);
		void ReportFollowUnknownError();
		void ReportFollowConcurrencyError();
		void ReportFollowLocalProjectHasErrors();
		void ReportFollowRemoteProjectInvalid();
		void ReportFollowRemoteProjectUnsupportedVersion();
		void ReportFollowRemoteProjectMissing();
		void ReportFollowRemoteSequenceDeleted();
		/// <summary>
		/// Unlike the other reports, this returns a handle for a report that stays open while
		/// pausing runs.
		/// </summary>
		AReportedAsyncTaskHandle BeginReportPausing();
		void ReportPausingFailed();
		void ReportBugReportSuccess();
		void ReportBugReportFailed();
		/// <summary>
		/// A null result is a third answer beside true and false and must be handled separately.
		/// </summary>
		bool? ConfirmSaveProject();
		string RequestProjectLoadPath();
		/// <summary>
		/// fileName defaults to null and may be omitted.
		/// </summary>
		string RequestProjectSavePath(string fileName = null);
		void ShowBugReportDialog();
	}
}
