using System;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// Defines an interface for handles that allow the user to reflect on the state of an asynchronous task,
    /// optionally report an error, and ultimately jump directly to the error by initiating self-closing.
    /// </summary>
    public abstract class AReportedAsyncTaskHandle
    {
        /// <summary>
        /// Publicly notifies the handle that the task it was created for has been completed.
        /// </summary>
        public abstract void HandleCompleted();

        /// <summary>
        /// Raised when the user abandons the handle.
        /// </summary>
        public event EventHandler Cancelled;

        /// <summary>
        /// An overriding client will implement this to produce a UI that includes notification information.
        /// </summary>
        public abstract void Show();

        /// <summary>
        /// An overriding client calls this to notify event subscribers that the user abandoned
        /// the handle by closing it without an error having been reported.
        /// </summary>
        protected void NotifyCancelled()
        {
            // Callers only run if someone subscribed; with no subscribers the notification is
            // dropped silently.
            if (Cancelled != null) Cancelled(this, new EventArgs());
        }
    }
}
