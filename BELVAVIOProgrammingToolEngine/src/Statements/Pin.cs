namespace SequenceTool.Statements
{
    /// <summary>
    /// A connection point of a statement.
    /// </summary>
    public abstract class Pin
    {
        protected Pin(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
