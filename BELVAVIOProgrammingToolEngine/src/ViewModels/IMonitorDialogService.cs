/*
 * Dialog contract for expression evaluation: one report of a successful result with its value, and
 * three error reports that each name the expression.
 */
namespace SequenceTool.ViewModels {
	public interface IMonitorDialogService {
		void ReportEvaluateResult(string expression, string value);
		void ReportEvaluteNotRunningError(string expression);
		void ReportEvaluteInvalidExpressionError(string expression);
		void ReportEvaluteHasSideEffectsError(string expression);
	}
}
