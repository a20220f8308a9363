/*
 * Holds the list of watched expressions and the text being entered, and offers adding, removing
 * and one-off evaluation as commands. Add builds a MonitoredExpressionViewModel, which registers
 * itself with the main model's monitored-expression model. Remove unregisters that item's monitor
 * before dropping it from the list. Evaluate asks the main model for a single result and routes
 * each outcome to exactly one dialog-service report.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MivetixClientEnv.LPI;
using MivetixNET;
using SequenceTool.Models;
using Suite.Utilities.ViewModel;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// The expressions watched on the target, and the one being entered: it can be added to them
    /// or evaluated once, the result reported through the monitor dialogs.
    /// </summary>
    public class MonitoredExpressionsViewModel : IMonitoredExpressionsViewModel
    {
        private readonly IMainModel mainModel;
        private readonly IMonitorDialogService dialogService;
        /// <summary>
        /// The list is exposed only as an IEnumerable and changes only in Add and Remove; because
        /// it is observable, bound views follow those changes.
        /// </summary>
        private readonly ObservableCollection<MonitoredExpressionViewModel> expressions = new ObservableCollection<MonitoredExpressionViewModel>();

        public MonitoredExpressionsViewModel(IMainModel mainModel, IMonitorDialogService dialogService)
        {
            this.mainModel = mainModel;
            this.dialogService = dialogService;
            // Add is enabled only when the text has a non-whitespace character; duplicates aren't
            // checked, so the same text can be watched twice, each copy with its own monitor.
            AddCommand = new RelayCommand(param => Add(), param => !string.IsNullOrWhiteSpace(Expression));
            // Anything other than an item as parameter, null included, disables Remove, which is
            // what makes the cast in the execute lambda hold.
            RemoveCommand = new RelayCommand(param => Remove((MonitoredExpressionViewModel)param), param => param is MonitoredExpressionViewModel);
            // Evaluation also needs the Connected state, which is read each time the command is
            // queried.
            EvaluateCommand = new RelayCommand(param => Evaluate(), param => !string.IsNullOrWhiteSpace(Expression) && mainModel.ConnectionState == ConnectionState.Connected);
        }

        public IEnumerable<MonitoredExpressionViewModel> MonitoredExpressions
        {
            get { return expressions; }
        }

        /// <summary>
        /// This property raises no change notification; the commands read it only when queried or
        /// executed.
        /// </summary>
        public string Expression { get; set; }

        public ICommand AddCommand { get; private set; }

        public ICommand RemoveCommand { get; private set; }

        public ICommand EvaluateCommand { get; private set; }

        private void Add()
        {
            expressions.Add(new MonitoredExpressionViewModel(mainModel.MonitoredExpressionModel, Expression));
        }

        private void Remove(MonitoredExpressionViewModel expression)
        {
            mainModel.MonitoredExpressionModel.Unmonitor(expression.Model);
            expressions.Remove(expression);
        }

        /// <summary>
        /// The target evaluates expressions only while its sequencer runs or has completed; an
        /// evaluation it can't do is reported as one while nothing runs.
        /// </summary>
        private void Evaluate()
        {
            // Copied once, so the evaluation and whichever report follows both use the same text.
            string expression = Expression;
            EvaluateResult result;
            try
            {
                result = mainModel.EvaluateExpression(expression);
            }
            catch (Exception e) when (e is InvalidOperationException || e is MivetixClientEnv.ConnectionException)
            {
                // Both exception kinds are reported as the not-running error, the same report that
                // an unmatched result type gets below.
                dialogService.ReportEvaluteNotRunningError(expression);
                return;
            }
            // Each result type maps to one report, and only OK formats a value; any type not
            // listed here falls to the final else.
            if (result.Result == EvaluateResultType.OK)
                dialogService.ReportEvaluateResult(expression, TypeSystem.ValueToString(result.Value));
            else if (result.Result == EvaluateResultType.Invalid)
                dialogService.ReportEvaluteInvalidExpressionError(expression);
            else if (result.Result == EvaluateResultType.HasSideEffects)
                dialogService.ReportEvaluteHasSideEffectsError(expression);
            else
                dialogService.ReportEvaluteNotRunningError(expression);
        }
    }
}
