namespace SequenceTool.Models
{
    /// <summary>
    /// An error found by a check, with its message.
    /// </summary>
    public interface IErrorItem
    {
        string Message { get; }
    }
}
