using System;

namespace SequenceTool.Models
{
    /// <summary>
    /// How a task ended: cancelled, failed with Error, or done with Result.
    /// </summary>
    public class TaskCompletionEventArgs : EventArgs
    {
        public TaskCompletionEventArgs(bool isCancelled, Exception error, object result)
        {
            IsCancelled = isCancelled;
            Error = error;
            Result = result;
        }

        public bool IsCancelled { get; private set; }

        public Exception Error { get; private set; }

        public object Result { get; private set; }
    }
}
