/*
 * Event data that carries a renamed sequence and the name it had before the rename. Both are set
 * at construction and are read-only afterwards.
 */
using System;

namespace SequenceTool.Models
{
    public class SequenceRenamedEventArgs : EventArgs
    {
        public SequenceRenamedEventArgs(SequenceModel sequence, string oldName)
        {
            Sequence = sequence;
            OldName = oldName;
        }

        public SequenceModel Sequence { get; private set; }

        public string OldName { get; private set; }
    }
}
