using System;
using System.Collections.Generic;
using log4net;

namespace MivetixClientEnv.LPI.V3_0.Types {
    /// <summary>
    /// Wire-side setting kinds; the members appear in the same order as SettingType in the config
    /// adapter namespace, so the two can be mapped one to one.
    /// </summary>
    public enum ConfigSettingType {
        Enum, String, FileLeaf, Integer
    }

    public enum EvaluateResultType {
        OK, Invalid, HasSideEffects, NotRunning
    }

    public enum MethodType {
        Getter, GetterAndSetter, Setter
    }

    /// <summary>
    /// Wire-side copy of the sequencer states; keep the member order in step with
    /// MivetixClientEnv.SequencerState, which lists the same names.
    /// </summary>
    public enum SequencerState {
        Running,
        Paused,
        Completed,
        Interrupted,
        Crashed,
        TimedOut,
    }

    public enum StoreExpressionResultType {
        OK, Invalid, HasSideEffects
    }

    public enum ValueType {
        Void, Boolean, Number, String
    }

    /// <summary>
    /// Represents the schema that describes a configuration that can be passed to Run() and Deploy()
    /// </summary>
    public class ConfigSchema {
        public IList<ConfigSettingGroup> groups {
            get; set;
        }
    }

    public class ConfigSettingValue {
        public string key {
            get; set;
        }
        public string value {
            get; set;
        }
    }

    /// <summary>
    /// Represents a valid configuration for a version 3.0 sequencer {@see ConfigSchema}.
    /// </summary>
    public class Config {
        public IList<ConfigSettingValue> values {
            get; set;
        }
    }

    /// <summary>
    /// Members run from most to least severe, so a smaller underlying value means a more serious
    /// entry.
    /// </summary>
    public enum LogEventSeverity {
        /// <summary>
        /// Fatal is the highest severity.
        /// </summary>
        Fatal,

        /// <summary>
        /// Error.
        /// </summary>
        Error,

        /// <summary>
        /// A threat to the system quality was detected.
        /// </summary>
        Warn,

        /// <summary>
        /// Information about the progress of the run.
        /// </summary>
        Info,

        /// <summary>
        /// Debugging information.
        /// </summary>
        Debug,

        /// <summary>
        /// Tracing information. This is considered the lowest (most detailed) severity.
        /// </summary>
        Trace
    }

    public class LogEntry {
        /// <summary>
        /// Kept as a raw int on the wire; ILogEntry exposes the same field as a DateTime.
        /// </summary>
        public int timestamp {
            get; set;
        }
        public LogEventSeverity severity {
            get; set;
        }
        public string context {
            get; set;
        }
        public string message {
            get; set;
        }
    }

    public class LogWindow {
        public IList<LogEntry> entries {
            get; set;
        }
        /// <summary>
        /// Set when entries were lost before this window was read, as distinct from hasMore, which
        /// says further entries remain to fetch.
        /// </summary>
        public bool hasOverflow {
            get; set;
        }
        public bool hasMore {
            get; set;
        }
    }

    public class SequenceRecord {
        public int id {
            get; set;
        }
        public string name {
            get; set;
        }
        public int creationTimestamp {
            get; set;
        }
    }

    public class Deployment {
        public Config config {
            get; set;
        }
        public string script {
            get; set;
        }
    }

    public class DeployResult {
        public bool success {
            get; set;
        }
        public int id {
            get; set;
        }
    }

    public class MonitorSession {
        public bool success {
            get; set;
        }
        public int seqId {
            get; set;
        }
        public int runId {
            get; set;
        }
        /// <summary>
        /// A string here, while the client-facing MonitorSession struct holds the fingerprint as a
        /// byte array.
        /// </summary>
        public string scriptFingerprint {
            get; set;
        }
    }

    /// <summary>
    /// When success is false, data carries no meaningful value.
    /// </summary>
    public class DataResult {
        public bool success {
            get; set;
        }
        public string data {
            get; set;
        }
    }
}

namespace MivetixClientEnv.LPI.V3_0 {
    using Types;

    public enum ServerEvent {
        SequencerStateChanged, SequenceMonitoringUpdate, LogEntryAdded
    };

    public delegate void ServerEventHandler(object sender, ServerEventArgs eventArgs);
}
