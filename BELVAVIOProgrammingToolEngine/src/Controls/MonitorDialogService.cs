/*
 * Shows the outcome of a single evaluation on the target, either the value or the reason it was
 * refused. Each method formats one message from its arguments and shows it through CommonDialogs.
 * Nothing is stored, so the calls can come in any order.
 */
using SequenceTool.ViewModels;

namespace SequenceTool.Controls
{
    /// <summary>
    /// Reports of an expression evaluated once on the target, as message boxes.
    /// </summary>
    public class MonitorDialogService : IMonitorDialogService
    {
        public void ReportEvaluateResult(string expression, string value)
        {
            // An expression "a + 1" with value "3" shows "a + 1 = 3".
            CommonDialogs.ShowInformation("{0} = {1}", expression, value);
        }

        public void ReportEvaluteNotRunningError(string expression)
        {
            CommonDialogs.ShowError("{0} cannot be evaluated: no sequence runs on the target.", expression);
        }

        public void ReportEvaluteInvalidExpressionError(string expression)
        {
            CommonDialogs.ShowError("{0} is not a valid expression.", expression);
        }

        public void ReportEvaluteHasSideEffectsError(string expression)
        {
            CommonDialogs.ShowError("{0} has side effects and is not evaluated.", expression);
        }
    }
}
