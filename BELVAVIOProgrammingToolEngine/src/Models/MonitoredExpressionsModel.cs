/*
 * Keeps the list of watched expressions and mirrors it on the target during a connection session.
 * BeginConnectionSession stores every expression and creates the timer on first use, and
 * EndConnectionSession drops the stored ones and clears their results. Monitor, UpdateMonitored
 * and Unmonitor keep the target in step with changes made while a session runs. Each expression's
 * status is derived only from its last store result and the active flag, through UpdateStatus. The
 * IsActive setter enables the timer only when a session is present as well.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Threading;
using log4net;
using MivetixClientEnv;
using MivetixClientEnv.LPI;
using IConnection = MivetixClientEnv.LPI.V3_0.IConnection;

namespace SequenceTool.Models
{
    /// <summary>
    /// Expressions whose values are watched on the target. While connected (a session) each one
    /// is stored on the target; while active (the sequencer runs) their values are evaluated on
    /// the target twice a second. Without a session they are NotRegistered, stored but inactive
    /// ones Idle; the target may refuse one as Invalid or as having side effects.
    /// </summary>
    internal class MonitoredExpressionsModel : IInternalMonitoredExpressionsModel
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Evaluate walks this list in the order the expressions were added.
        /// </summary>
        private readonly List<MonitoredExpression> expressions = new List<MonitoredExpression>();
        private IScriptInterpreterModel scriptModel;
        /// <summary>
        /// Non-null exactly during a session; HasSession is derived from it.
        /// </summary>
        private IConnection connection;
        /// <summary>
        /// Created on the first session and reused for later ones. Its ticks call Evaluate on the
        /// GlobalsHost dispatcher every 500 ms.
        /// </summary>
        private DispatcherTimer timer;
        private bool isActive;

        public bool HasSession
        {
            get { return connection != null; }
        }

        public bool IsActive
        {
            get { return isActive; }
            set
            {
                // All statuses are recomputed because Active versus Idle depends on this flag. A
                // stored OK expression becomes Active when set to true and Idle when set to false,
                // while Invalid, side-effect and unstored ones keep their status.
                isActive = value;
                foreach (var expression in expressions)
                    UpdateStatus(expression);
                // The timer is null before the first session, so setting IsActive before any
                // connection only updates statuses.
                if (timer != null)
                    timer.IsEnabled = isActive && HasSession;
            }
        }

        public void SetScriptModel(IScriptInterpreterModel scriptModel)
        {
            this.scriptModel = scriptModel;
        }

        public void BeginConnectionSession(IConnection connection)
        {
            this.connection = connection;
            if (timer == null)
            {
                // This DispatcherTimer constructor starts the timer, so it is stopped at once and
                // left for IsActive to enable.
                timer = new DispatcherTimer(TimeSpan.FromMilliseconds(500), DispatcherPriority.Normal, (sender, e) => Evaluate(), GlobalsHost.Instance.Dispatcher);
                timer.Stop();
            }
            // Expressions added before the session are stored now, and each gets its own result
            // and status.
            foreach (var expression in expressions)
                Store(expression);
        }

        public void EndConnectionSession()
        {
            // Evaluation stops before the connection is cleared, so no later tick uses it.
            timer.Stop();
            foreach (var expression in expressions)
            {
                // Only an OK store has an Id on the target to drop; refused expressions were never
                // kept there.
                if (expression.Id.HasValue)
                    Drop(expression);
                // A cleared result makes Id null and the status NotRegistered, so the next session
                // stores the expression afresh.
                expression.StoreResult = null;
                UpdateStatus(expression);
            }
            // Cleared last because Drop still needs the connection.
            connection = null;
        }

        public IMonitoredExpression Monitor(string expressionSource)
        {
            var expression = new MonitoredExpression(expressionSource);
            expressions.Add(expression);
            // Without a session nothing is sent; BeginConnectionSession stores the expression
            // later.
            if (HasSession)
                Store(expression);
            return expression;
        }

        public void UpdateMonitored(IMonitoredExpression expression, string expressionSource)
        {
            var monitored = (MonitoredExpression)expression;
            // The old copy on the target is dropped before the new source is stored, which yields
            // a new Id. Without a session the cleared result sets the status to NotRegistered.
            if (HasSession && monitored.Id.HasValue)
                Drop(monitored);
            monitored.Source = expressionSource;
            monitored.StoreResult = null;
            if (HasSession)
                Store(monitored);
            else
                UpdateStatus(monitored);
        }

        public void Unmonitor(IMonitoredExpression expression)
        {
            var monitored = (MonitoredExpression)expression;
            // Removing an expression that is not in the list changes nothing.
            if (HasSession && monitored.Id.HasValue)
                Drop(monitored);
            expressions.Remove(monitored);
        }

        private void Store(MonitoredExpression expression)
        {
            // The whole result is kept: an OK one carries the Id, while Invalid or HasSideEffects
            // keep the expression out of evaluation. A ConnectionException here is not caught and
            // reaches the caller.
            expression.StoreResult = connection.StoreExpression(expression.Source);
            UpdateStatus(expression);
        }

        private void Drop(MonitoredExpression expression)
        {
            try
            {
                // A failed drop is only logged, so the expression is still cleared or removed
                // locally.
                connection.DropExpression(expression.Id.Value);
            }
            catch (ConnectionException e)
            {
                log.Warn("Unable to drop a monitored expression", e);
            }
        }

        private void Evaluate()
        {
            foreach (var expression in expressions)
            {
                // Active is set only for an OK store, so Id.Value is present for every expression
                // evaluated. Idle, Invalid, side-effect and unstored ones are skipped.
                if (expression.Status != MonitoredExpressionStatus.Active)
                    continue;
                try
                {
                    var result = connection.EvaluateExpression(expression.Id.Value);
                    // A non-OK result leaves the last value in place. A failed call is logged and
                    // the loop goes on with the next expression.
                    if (result.Result == EvaluateResultType.OK)
                        expression.SetValue(result.Value);
                }
                catch (ConnectionException e)
                {
                    log.Warn("Unable to evaluate a monitored expression", e);
                }
            }
        }

        private void UpdateStatus(MonitoredExpression expression)
        {
            // No stored result, or a result type outside the three cases, leaves NotRegistered.
            var status = MonitoredExpressionStatus.NotRegistered;
            if (expression.StoreResult.HasValue)
            {
                switch (expression.StoreResult.Value.Result)
                {
                    case StoreExpressionResultType.OK:
                        status = isActive ? MonitoredExpressionStatus.Active : MonitoredExpressionStatus.Idle;
                        break;
                    case StoreExpressionResultType.Invalid:
                        status = MonitoredExpressionStatus.Invalid;
                        break;
                    case StoreExpressionResultType.HasSideEffects:
                        status = MonitoredExpressionStatus.HasSideEffects;
                        break;
                }
            }
            expression.SetStatus(status);
        }

        private class MonitoredExpression : IMonitoredExpression
        {
            public MonitoredExpression(string source)
            {
                Source = source;
            }

            public string Source { get; set; }

            public StoreExpressionResult? StoreResult { get; set; }

            public int? Id
            {
                // An Id exists only for an OK store; an Invalid or HasSideEffects result gives
                // null.
                get { return StoreResult.HasValue && StoreResult.Value.Result == StoreExpressionResultType.OK ? StoreResult.Value.Id : (int?)null; }
            }

            public MonitoredExpressionStatus Status { get; private set; }

            public MivetixNET.Value Value { get; private set; }

            public event EventHandler StatusChanged;

            public event EventHandler ValueChanged;

            public void SetStatus(MonitoredExpressionStatus status)
            {
                // Fires only on an actual change, so repeated UpdateStatus calls with the same
                // outcome raise nothing.
                if (status == Status)
                    return;
                Status = status;
                if (StatusChanged != null)
                    StatusChanged(this, EventArgs.Empty);
            }

            public void SetValue(MivetixNET.Value value)
            {
                // A value equal (==) to the current one raises no ValueChanged.
                if (value == Value)
                    return;
                Value = value;
                if (ValueChanged != null)
                    ValueChanged(this, EventArgs.Empty);
            }
        }
    }
}
