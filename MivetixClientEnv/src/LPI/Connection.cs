/*
 * Holds the version-independent connection contract, its state and result enums, and the log
 * handler delegate.
 */
namespace MivetixClientEnv.LPI {
    public enum State {
        Disconnected, Connected,
    }

    public enum EvaluateResultType {
        OK, Invalid, HasSideEffects, NotRunning
    }

    public enum StoreExpressionResultType {
        OK, Invalid, HasSideEffects
    }

    /// <summary>
    /// The hasOverflow flag matches the flag of the same name in the wire-side LogWindow.
    /// </summary>
    public delegate void LogEntryHandler(System.Collections.Generic.IList<ILogEntry> entries, bool hasOverflow);

    public interface IConnection {
        void Connect();
        void Disconnect();

        State CurrentState {
            get;
        }
    }
}
