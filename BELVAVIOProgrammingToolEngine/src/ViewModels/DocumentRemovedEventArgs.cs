using System;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// Provides model for notification of document removal
    /// </summary>
    public class DocumentRemovedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs with an identified document
        /// </summary>
        /// <param name="document"></param>
        public DocumentRemovedEventArgs(DocumentViewModel document)
        {
            // Stored as given with no null check; the document may already be detached from its
            // owner when handlers run.
            Document = document;
        }

        /// <summary>
        /// Gets the document for this event instance
        /// </summary>
        public DocumentViewModel Document { get; private set; }
    }
}
