using System;
using SequenceTool.Statements;

namespace SequenceTool.Models
{
    /// <summary>
    /// A sequence embeds itself, directly or through other sequences, at this statement.
    /// </summary>
    public class CircularReferenceException : Exception
    {
        public CircularReferenceException(SequenceModel model, StatementNode statement)
        {
            Model = model;
            Statement = statement;
        }

        public SequenceModel Model { get; private set; }

        public StatementNode Statement { get; private set; }
    }
}
