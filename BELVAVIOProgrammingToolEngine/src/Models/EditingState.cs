namespace SequenceTool.Models
{
    /// <summary>
    /// Editing the project, or following a run on the target (the followed project is read-only).
    /// </summary>
    public enum EditingState
    {
        Editing,
        Following
    }
}
