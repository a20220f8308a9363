/*
 * Event data that carries the sequence just removed from a project, which handlers use to find its
 * view model and documents.
 */
using System;

namespace SequenceTool.Models
{
    public class SequenceRemovedEventArgs : EventArgs
    {
        public SequenceRemovedEventArgs(SequenceModel sequence)
        {
            Sequence = sequence;
        }

        public SequenceModel Sequence { get; private set; }
    }
}
