/*
 * Event data that carries the sequence the main model asks to have opened. MainViewModel shows
 * that sequence's document in response.
 */
using System;

namespace SequenceTool.Models
{
    public class SequenceOpenRequestedEventArgs : EventArgs
    {
        public SequenceOpenRequestedEventArgs(SequenceModel sequence)
        {
            Sequence = sequence;
        }

        public SequenceModel Sequence { get; private set; }
    }
}
