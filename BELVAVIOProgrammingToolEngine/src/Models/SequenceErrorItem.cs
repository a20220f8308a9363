using SequenceTool.Statements;

namespace SequenceTool.Models
{
    /// <summary>
    /// An error at a statement of a sequence, such as a statement left unconfigured.
    /// </summary>
    public class SequenceErrorItem : IErrorItem
    {
        public SequenceErrorItem(SequenceModel sequence, StatementNode statement, string message)
        {
            Sequence = sequence;
            Statement = statement;
            Message = message;
        }

        public SequenceModel Sequence { get; private set; }

        public StatementNode Statement { get; private set; }

        public string Message { get; private set; }
    }
}
