/*
 * Immutable log record of timestamp, severity, context and message, set once by the constructor
 * and exposed through read-only ILogEntry properties.
 */
using System;

namespace MivetixClientEnv
{
    /// <summary>
    /// A single log entry
    /// </summary>
    struct LogEntry : ILogEntry
    {
        /// <summary>
        /// Because this is a struct, a default LogEntry has DateTime.MinValue as its timestamp, the
        /// default severity, and null context and message.
        /// </summary>
        private DateTime timestamp;
        private LogEventSeverity severity;
        private string context;
        private string message;

        public LogEntry(DateTime timestamp, LogEventSeverity severity, string context, string message)
        {
            this.timestamp = timestamp;
            this.severity = severity;
            this.context = context;
            this.message = message;
        }

        public DateTime Timestamp
        {
            get { return timestamp; }
        }

        public LogEventSeverity Severity
        {
            get { return severity; }
        }

        public string Context
        {
            get { return context; }
        }

        public string Message
        {
            get { return message; }
        }
    }
}
