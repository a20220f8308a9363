/*
 * Declares client-side log entry and sequence record views. Their timestamps are DateTime, where
 * the wire-side LogEntry and SequenceRecord carry int.
 */
using System;
using MivetixClientEnv;
using MivetixClientEnv.LPI;
using MivetixClientEnv.LPI.V3_0;
using MivetixClientEnv.LPI.V3_0.Types;
using PririNix;

namespace MivetixClientEnv {
    /// <summary>
    /// Runs from Fatal, the highest severity, down to Trace, like the wire-side enum.
    /// </summary>
    public enum LogEventSeverity {
        Fatal,
        Error,
        Warn,
        Info,
        Debug,
        Trace
    }

    public interface ILogEntry {
        DateTime Timestamp {
            get;
        }

        LogEventSeverity Severity {
            get;
        }

        string Context {
            get;
        }

        string Message {
            get;
        }
    }

    public interface ISequenceRecord {
        int Id {
            get;
        }

        string Name {
            get;
        }

        DateTime CreationTimestamp {
            get;
        }
    }
}
