/*
 * Declares the version 3.0 service operations. Each returns an IVoidCall or an ICallWithResult
 * from PririNix, not a plain value, so callers get a call object instead of a direct result.
 * Results use wire-side types such as Deployment, DataResult and LogWindow.
 */
using System.Collections.Generic;

namespace MivetixClientEnv.LPI.V3_0 {
    using Types;
    using PririNix;

    public interface IService {
        IVoidCall Lock();
        IVoidCall Release();

        ICallWithResult<SequencerState> GetSequencerState();

        ICallWithResult<IList<Tool>> GetTools();

        /// <summary>
        /// A single Run covers both kinds of run, told apart by isManualRun; IConnection splits
        /// them into Run and RunManually.
        /// </summary>
        ICallWithResult<int> Run(Deployment deployment, bool isManualRun);

        ICallWithResult<IList<SequenceRecord>> GetSequences();

        /// <summary>
        /// Returns a list rather than a single record, even though it looks up one id.
        /// </summary>
        ICallWithResult<IList<SequenceRecord>> GetSequenceById(int id);

        ICallWithResult<DeployResult> Deploy(string name, Deployment deployment, int durationEstimate, bool setActive, bool replace);

        ICallWithResult<bool> RunDeployed(int id);

        ICallWithResult<bool> RequestPause();
        ICallWithResult<bool> RequestResume();
        ICallWithResult<bool> CancelPauseRequest();

        ICallWithResult<MonitorSession> BeginMonitor();
        IVoidCall EndMonitor();

        ICallWithResult<Types.EvaluateResult> EvaluateExpression(string expression);
        /// <summary>
        /// Stored expressions get their own method name here, where IConnection overloads
        /// EvaluateExpression instead.
        /// </summary>
        ICallWithResult<Types.EvaluateResult> EvaluateStoredExpression(int id);
        ICallWithResult<Types.StoreExpressionResult> StoreExpression(string expression);
        ICallWithResult<bool> DropExpression(int id);

        ICallWithResult<int> GetActiveSequenceId();
        ICallWithResult<bool> SetActiveSequenceId(int id);

        ICallWithResult<int> GetSequenceStepId(int runId);
        ICallWithResult<int> FindSequenceIdByName(string name);
        ICallWithResult<bool> DeleteSequence(int id);

        /// <summary>
        /// DataResult bundles the success flag and the data, which IConnection splits into a bool
        /// and an out parameter.
        /// </summary>
        ICallWithResult<DataResult> GetSequenceAssociatedData(int id, int key);
        ICallWithResult<DataResult> GetTemporarySequenceAssociatedData(int id, int key);
        ICallWithResult<bool> SetTemporarySequenceAssociatedData(int id, int key, string data);
        ICallWithResult<bool> SetSequenceAssociatedData(int id, int key, string data);

        IVoidCall Stop();

        ICallWithResult<ConfigSchema> GetConfigSchema();
        /// <summary>
        /// Takes a maxEntryCount limit; the LogWindow returns hasMore and hasOverflow alongside the
        /// entries.
        /// </summary>
        ICallWithResult<LogWindow> GetLogEntries(int maxEntryCount);
    }
}
