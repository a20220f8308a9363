/*
 * Dialog contract for the clock service, which has a single parameterless error report.
 */
namespace SequenceTool.Services.TelvaLio.Clock {
	public interface IDialogService {
		void ReportServiceError();
	}
}
