/*
 * Event data that carries the sequence just added to a project, and that sequence only.
 */
using System;

namespace SequenceTool.Models
{
    public class SequenceAddedEventArgs : EventArgs
    {
        public SequenceAddedEventArgs(SequenceModel sequence)
        {
            Sequence = sequence;
        }

        public SequenceModel Sequence { get; private set; }
    }
}
