/*
 * Declares the version 3.0 sequencer connection and its client-side state and result types.
 * IConnection extends the basic connect/disconnect contract with calls to run, deploy, pause,
 * monitor and evaluate expressions. Its results use the DeployResult and MonitorSession structs
 * declared here, not the wire-side classes of the same names. In the struct the script fingerprint
 * is a byte array, where the wire-side class holds a string.
 */
using System.Collections.Generic;
using PririNix;
using log4net;

namespace MivetixClientEnv {
    /// <summary>
    /// Must keep the member order of the wire-side Types.SequencerState, which the comment there
    /// ties to this enum.
    /// </summary>
    public enum SequencerState {
        Running,
        Paused,
        Completed,
        Interrupted,
        Crashed,
        TimedOut,
    }

    public struct DeployResult {
        public bool success;
        public int id;
    }

    public struct MonitorSession {
        public bool success;
        public int seqId;
        public int runId;
        public byte[] scriptFingerprint;
    }
}

namespace MivetixClientEnv.LPI.V3_0 {
    public interface IConnection : LPI.IConnection {
        SequencerState GetSequencerState();

        int Run(IConfig config, string script);
        void RunManually(IConfig config, string script);

        IEnumerable<ISequenceRecord> GetSequences();

        ISequenceRecord GetSequenceById(int id);
        int GetActiveSequenceId();
        bool SetActiveSequenceId(int id);

        int GetSequenceStepId(int runId);
        int FindSequenceIdByName(string name);
        
        bool DeleteSequence(int id);

        /// <summary>
        /// The data comes back through the out parameter, and the bool reports success; the service
        /// returns the same pair as one DataResult.
        /// </summary>
        bool GetSequenceAssociatedData(int id, int key, out string data);
        bool SetSequenceAssociatedData(int id, int key, string data);
        bool GetTemporarySequenceAssociatedData(int id, int key, out string data);
        bool SetTemporarySequenceAssociatedData(int id, int key, string data);

        /// <summary>
        /// Takes the config and the script as separate arguments, where the service's Deploy takes
        /// them bundled in one Deployment.
        /// </summary>
        DeployResult Deploy(string name, IConfig config, string script, int durationEstimate, bool setActive, bool replace);
        bool RunDeployed(int sequenceId);

        bool RequestPause();
        bool RequestResume();
        bool CancelPauseRequest();

        MonitorSession BeginMonitor();
        void EndMonitor();

        /// <summary>
        /// One overload evaluates expression text; the int overload takes an id, the same kind of
        /// id that DropExpression takes.
        /// </summary>
        EvaluateResult EvaluateExpression(string expression);
        EvaluateResult EvaluateExpression(int id);

        StoreExpressionResult StoreExpression(string expression);
        bool DropExpression(int id);

        void Stop();

        IConfigSchema ConfigSchema {
            get;

        }
        
        /// <summary>
        /// Each call delivers a batch of entries together with a hasOverflow flag.
        /// </summary>
        event LogEntryHandler LogEntriesReceived;

        event System.EventHandler SequencerStateChanged;

        event System.EventHandler SequenceMonitoringUpdated;

        string MaxTimeConfigKey {
            get;
        }

        IList<MivetixNET.IToolRecord> Tools {
            get;
        }

        int DeploymentToolSet {
            get;
        }

        int ManualControlToolSet {
            get;
        }
    }
}
