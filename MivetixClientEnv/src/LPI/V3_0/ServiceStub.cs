/*
 * Implements IService by turning each operation into a newly built call object rather than doing
 * the work itself. Every method passes the same client and exception factory, both stored at
 * construction, followed by its own arguments in the order it received them. The result comes back
 * as either a void call or a typed call with a result. The stub keeps no per-operation state, so
 * its methods can be called repeatedly and in any order. Any ordering the operations need is left
 * to the caller and the call types.
 */
using System.Collections.Generic;
using PririNix;
using MivetixClientEnv.LPI.V3_0.Types;

namespace MivetixClientEnv.LPI.V3_0
{
    /// <summary>
    /// Has no access modifier, so it is internal to the assembly and other code reaches it only
    /// through IService.
    /// </summary>
    class ServiceStub : IService
    {
        /// <summary>
        /// Stores the client as given, with no null check, and creates one ExceptionFactory that
        /// every call built by this stub shares.
        /// </summary>
        public ServiceStub(PririNix.ClientImpl clientImpl)
        {
            this.clientImpl = clientImpl;
            exceptionFactory = new ExceptionFactory();
        }

        /// <summary>
        /// Lock, Release, EndMonitor and Stop are the only operations here that return IVoidCall;
        /// every other method returns an ICallWithResult of its own result type.
        /// </summary>
        public PririNix.IVoidCall Lock()
        {
            return new LockCall(clientImpl, exceptionFactory);
        }

        public PririNix.IVoidCall Release()
        {
            return new ReleaseCall(clientImpl, exceptionFactory);
        }

        public PririNix.ICallWithResult<MivetixClientEnv.LPI.V3_0.Types.SequencerState> GetSequencerState()
        {
            return new GetSequencerStateCall(clientImpl, exceptionFactory);
        }

        public PririNix.ICallWithResult<IList<MivetixClientEnv.LPI.V3_0.Types.Tool>> GetTools()
        {
            return new GetToolsCall(clientImpl, exceptionFactory);
        }

        /// <summary>
        /// Both the deployment and the manual-run flag are forwarded unchanged to RunCall.
        /// </summary>
        public PririNix.ICallWithResult<int> Run(MivetixClientEnv.LPI.V3_0.Types.Deployment deployment, bool isManualRun)
        {
            return new RunCall(clientImpl, deployment, isManualRun, exceptionFactory);
        }

        public PririNix.ICallWithResult<IList<MivetixClientEnv.LPI.V3_0.Types.SequenceRecord>> GetSequences()
        {
            return new GetSequencesCall(clientImpl, exceptionFactory);
        }

        /// <summary>
        /// Unlike the other lookups that take an id, this one is typed to yield a list of records,
        /// the same type GetSequences yields.
        /// </summary>
        public PririNix.ICallWithResult<IList<MivetixClientEnv.LPI.V3_0.Types.SequenceRecord>> GetSequenceById(int id)
        {
            return new GetSequenceByIdCall(clientImpl, id, exceptionFactory);
        }

        /// <summary>
        /// All five arguments go to DeployCall in declaration order between the client and the
        /// factory; changing that order here without matching the constructor would silently swap
        /// same-typed values such as setActive and replace.
        /// </summary>
        public PririNix.ICallWithResult<MivetixClientEnv.LPI.V3_0.Types.DeployResult> Deploy(string name, MivetixClientEnv.LPI.V3_0.Types.Deployment deployment, int durationEstimate, bool setActive, bool replace)
        {
            return new DeployCall(clientImpl, name, deployment, durationEstimate, setActive, replace, exceptionFactory);
        }

        public PririNix.ICallWithResult<bool> RunDeployed(int id)
        {
            return new RunDeployedCall(clientImpl, id, exceptionFactory);
        }

        public PririNix.ICallWithResult<bool> RequestPause()
        {
            return new RequestPauseCall(clientImpl, exceptionFactory);
        }

        public PririNix.ICallWithResult<bool> RequestResume()
        {
            return new RequestResumeCall(clientImpl, exceptionFactory);
        }

        public PririNix.ICallWithResult<bool> CancelPauseRequest()
        {
            return new CancelPauseRequestCall(clientImpl, exceptionFactory);
        }

        /// <summary>
        /// BeginMonitor yields a MonitorSession while EndMonitor takes no argument, so the stub
        /// passes nothing between the two.
        /// </summary>
        public PririNix.ICallWithResult<MivetixClientEnv.LPI.V3_0.Types.MonitorSession> BeginMonitor()
        {
            return new BeginMonitorCall(clientImpl, exceptionFactory);
        }

        public PririNix.IVoidCall EndMonitor()
        {
            return new EndMonitorCall(clientImpl, exceptionFactory);
        }

        /// <summary>
        /// The expression string is passed through unvalidated, so empty or null text reaches the
        /// call object as is.
        /// </summary>
        public PririNix.ICallWithResult<MivetixClientEnv.LPI.V3_0.Types.EvaluateResult> EvaluateExpression(string expression)
        {
            return new EvaluateExpressionCall(clientImpl, expression, exceptionFactory);
        }

        public PririNix.ICallWithResult<MivetixClientEnv.LPI.V3_0.Types.EvaluateResult> EvaluateStoredExpression(int id)
        {
            return new EvaluateStoredExpressionCall(clientImpl, id, exceptionFactory);
        }

        public PririNix.ICallWithResult<MivetixClientEnv.LPI.V3_0.Types.StoreExpressionResult> StoreExpression(string expression)
        {
            return new StoreExpressionCall(clientImpl, expression, exceptionFactory);
        }

        public PririNix.ICallWithResult<bool> DropExpression(int id)
        {
            return new DropExpressionCall(clientImpl, id, exceptionFactory);
        }

        public PririNix.ICallWithResult<int> GetActiveSequenceId()
        {
            return new GetActiveSequenceIdCall(clientImpl, exceptionFactory);
        }

        public PririNix.ICallWithResult<bool> SetActiveSequenceId(int id)
        {
            return new SetActiveSequenceIdCall(clientImpl, id, exceptionFactory);
        }

        public PririNix.ICallWithResult<int> GetSequenceStepId(int runId)
        {
            return new GetSequenceStepIdCall(clientImpl, runId, exceptionFactory);
        }

        public PririNix.ICallWithResult<int> FindSequenceIdByName(string name)
        {
            return new FindSequenceIdByNameCall(clientImpl, name, exceptionFactory);
        }

        public PririNix.ICallWithResult<bool> DeleteSequence(int id)
        {
            return new DeleteSequenceCall(clientImpl, id, exceptionFactory);
        }

        /// <summary>
        /// The two get-data methods differ only in the call type they build; id and key are
        /// forwarded in the same order.
        /// </summary>
        public PririNix.ICallWithResult<MivetixClientEnv.LPI.V3_0.Types.DataResult> GetSequenceAssociatedData(int id, int key)
        {
            return new GetSequenceAssociatedDataCall(clientImpl, id, key, exceptionFactory);
        }

        public PririNix.ICallWithResult<MivetixClientEnv.LPI.V3_0.Types.DataResult> GetTemporarySequenceAssociatedData(int id, int key)
        {
            return new GetTemporarySequenceAssociatedDataCall(clientImpl, id, key, exceptionFactory);
        }

        /// <summary>
        /// The setters add the data string after id and key; the temporary and stored variants map
        /// to separate call types.
        /// </summary>
        public PririNix.ICallWithResult<bool> SetTemporarySequenceAssociatedData(int id, int key, string data)
        {
            return new SetTemporarySequenceAssociatedDataCall(clientImpl, id, key, data, exceptionFactory);
        }

        public PririNix.ICallWithResult<bool> SetSequenceAssociatedData(int id, int key, string data)
        {
            return new SetSequenceAssociatedDataCall(clientImpl, id, key, data, exceptionFactory);
        }

        public PririNix.IVoidCall Stop()
        {
            return new StopCall(clientImpl, exceptionFactory);
        }

        public PririNix.ICallWithResult<MivetixClientEnv.LPI.V3_0.Types.ConfigSchema> GetConfigSchema()
        {
            return new GetConfigSchemaCall(clientImpl, exceptionFactory);
        }

        /// <summary>
        /// maxEntryCount is forwarded without a range check, so zero or negative values reach
        /// GetLogEntriesCall unchanged.
        /// </summary>
        public PririNix.ICallWithResult<MivetixClientEnv.LPI.V3_0.Types.LogWindow> GetLogEntries(int maxEntryCount)
        {
            return new GetLogEntriesCall(clientImpl, maxEntryCount, exceptionFactory);
        }

        /// <summary>
        /// Shared by every call object this stub builds; set once in the constructor and never
        /// reassigned here.
        /// </summary>
        private PririNix.ClientImpl clientImpl;
        /// <summary>
        /// Typed as the interface, so call objects depend only on IApplicationExceptionFactory,
        /// though the constructor supplies an ExceptionFactory.
        /// </summary>
        private PririNix.IApplicationExceptionFactory exceptionFactory;
    }
}
