using System;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// Provides model for notification of document addition
    /// </summary>
    public class DocumentAddedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs with an identified document
        /// </summary>
        /// <param name="document"></param>
        public DocumentAddedEventArgs(DocumentViewModel document)
        {
            // Stored as given; no null check, so handlers must tolerate a null document.
            Document = document;
        }

        /// <summary>
        /// Gets the document for this event instance
        /// </summary>
        public DocumentViewModel Document { get; private set; }
    }
}
