using System;
using SequenceTool.Statements;

namespace SequenceTool.Models
{
    /// <summary>
    /// A statement on the path of the script is not configured.
    /// </summary>
    public class UnconfiguredStatementException : Exception
    {
        public UnconfiguredStatementException(SequenceModel model, StatementNode statement)
        {
            Model = model;
            Statement = statement;
        }

        public SequenceModel Model { get; private set; }

        public StatementNode Statement { get; private set; }
    }
}
