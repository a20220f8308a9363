using System;

namespace Suite.Device.Interfaces
{
    /// <summary>
    /// Descibes event arguments for IImportOp.IssueAdded event
    /// </summary>
    public class ImportIssueAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Carries one issue added during an import.
        /// </summary>
        public ImportIssueAddedEventArgs(ImportIssue issue)
        {
            Issue = issue;
        }

        public ImportIssue Issue
        {
            get;
            private set;
        }
    }
}
