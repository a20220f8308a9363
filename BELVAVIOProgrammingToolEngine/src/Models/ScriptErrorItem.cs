namespace SequenceTool.Models
{
    /// <summary>
    /// An error the script parser found, at a line and column of the generated script.
    /// </summary>
    public class ScriptErrorItem : IErrorItem
    {
        public ScriptErrorItem(string message, int line, int column, string source)
        {
            Message = message;
            Line = line;
            Column = column;
            Source = source;
        }

        public string Message { get; private set; }

        public int Line { get; private set; }

        public int Column { get; private set; }

        public string Source { get; private set; }
    }
}
