using System;
using SequenceTool.Statements;

namespace SequenceTool.Models
{
    /// <summary>
    /// The statement the followed run has reached, and its sequence; both null when the run's step
    /// matches no statement of the followed project.
    /// </summary>
    public class FollowStepUpdatedEventArgs : EventArgs
    {
        public FollowStepUpdatedEventArgs(SequenceModel sequence, StatementNode statement)
        {
            Sequence = sequence;
            Statement = statement;
        }

        public SequenceModel Sequence { get; private set; }

        public StatementNode Statement { get; private set; }
    }
}
