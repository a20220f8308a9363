using MivetixClientEnv;
using System;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// Simple read-only view model that wraps the context, message and severity of a log entry.
    /// </summary>
    class LogEntryViewModel
    {
        /// <summary>
        /// The log entry with which this instance was created
        /// </summary>
        private ILogEntry entry;

        /// <summary>
        /// Cached upper-cased string-version of enum Severity member
        /// </summary>
        private string severity;

        /// <summary>
        /// Constructs an instance on the basis of an entry model instance.
        /// </summary>
        /// <param name="entry"></param>
        public LogEntryViewModel(ILogEntry entry)
        {
            // Severity text is computed once here; later reads of Severity reuse it.
            this.severity = entry.Severity.ToString().ToUpper();
            this.entry = entry;
        }

        /// <summary>
        /// Gets or sets whether this entry is selected
        /// </summary>
        public bool IsSelected
        {
            // Set by the view's selection binding and read by the copy-selected command; it is not
            // persisted in the entry model.
            set;
            get;
        }

        /// <summary>
        /// Gets the global DateTime indication when this entry was created.
        /// </summary>
        public DateTime Timestamp
        {
            get { return entry.Timestamp; }
        }

        /// <summary>
        /// Gets the entry severity
        /// </summary>
        public string Severity
        {
            get { return this.severity; }
        }

        /// <summary>
        /// Gets the entry context
        /// </summary>
        public string Context
        {
            get { return entry.Context; }
        }

        /// <summary>
        /// Gets the entry message
        /// </summary>
        public string Message
        {
            get { return entry.Message; }
        }

        /// <summary>
        /// Provides access to the original entry model
        /// </summary>
        public ILogEntry Model
        {
            // Exposed so the original entries, not the display strings, can be passed back to the
            // model for copying.
            get { return entry; }
        }
    }
}
