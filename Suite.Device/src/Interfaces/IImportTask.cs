/*
 * Defines an import task that is cancelled through Cancel, reports its state through StateInfo,
 * and collects issues, raising IssueAdded as each issue is added.
 */
namespace Suite.Device.Interfaces
{
	using System.Collections.Generic;

	/// <summary>
	/// Basic states or order of states through which import travels
	/// </summary>
	public enum ImportState
	{
		Waiting,
		Downloading,
		Importing,
		Cancelling,
		Completed
	}

	public enum ImportResult
	{
		NA,
		Cancelled,
		Success,
		Failure
	}

	public delegate void ImportIssueAddedEventHandler(object sender, ImportIssueAddedEventArgs eventArgs);

	public enum ImportIssueSeverity
	{
		Info,
		Warning,
		Error
	}

	public interface IImportTask
	{
		/// <summary>
		/// The state enum has a Cancelling step before Completed, so a cancel request may not end
		/// the task at once.
		/// </summary>
		void Cancel();
		IEnumerable<ImportIssue> GetIssues();
		ImportStateInfo StateInfo { get; }
		event ImportIssueAddedEventHandler IssueAdded;
	}
}
