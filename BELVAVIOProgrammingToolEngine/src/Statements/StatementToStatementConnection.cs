namespace SequenceTool.Statements
{
    /// <summary>
    /// A connection from an out pin of one statement to the in pin of another.
    /// </summary>
    public class StatementToStatementConnection : Connection
    {
        public StatementToStatementConnection(StatementNode outNode, OutPin outPin, StatementNode inNode, InPin inPin)
            : base(outNode, outPin)
        {
            InNode = inNode;
            InPin = inPin;
        }

        public StatementNode InNode { get; private set; }

        public InPin InPin { get; private set; }
    }
}
