/*
 * Event data that carries the sequence that changed. SequenceModel passes itself through
 * NotifyUpdated after each edit.
 */
using System;

namespace SequenceTool.Models
{
    public class SequenceUpdatedEventArgs : EventArgs
    {
        public SequenceUpdatedEventArgs(SequenceModel sequence)
        {
            Sequence = sequence;
        }

        public SequenceModel Sequence { get; private set; }
    }
}
