namespace SequenceTool.Statements
{
    /// <summary>
    /// Where a connection leaves a statement: to the next statement (DONE) or into one of its
    /// branches (TRUE, FALSE, LOOP).
    /// </summary>
    public class OutPin : Pin
    {
        public OutPin(string name)
            : base(name)
        {
        }
    }
}
