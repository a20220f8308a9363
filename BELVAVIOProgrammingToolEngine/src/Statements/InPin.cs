namespace SequenceTool.Statements
{
    /// <summary>
    /// Where a connection from the statement before enters.
    /// </summary>
    public class InPin : Pin
    {
        public InPin()
            : base("IN")
        {
        }
    }
}
