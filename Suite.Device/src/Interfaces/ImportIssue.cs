namespace Suite.Device.Interfaces
{
    /// <summary>
    /// Represents institue that might have rised during import process
    /// </summary>
    public class ImportIssue
    {
        /// <summary>
        /// One problem found during an import. It cannot be changed after construction.
        /// </summary>
        public ImportIssue(int id, ImportIssueSeverity severity, string message)
        {
            Id = id;
            Severity = severity;
            Message = message;
        }

        public int Id
        {
            get;
            private set;
        }

        public ImportIssueSeverity Severity
        {
            get;
            private set;
        }

        /// <summary>
        /// Full description of issue
        /// </summary>
        public string Message
        {
            get;
            private set;
        }
    }
}
