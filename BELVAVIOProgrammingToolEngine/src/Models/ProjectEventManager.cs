namespace SequenceTool.Models
{
    /// <summary>
    /// Weak subscription to an event of a project model.
    /// </summary>
    public abstract class ProjectEventManager<T> : SourceEventManager<IProjectModel, T> where T : ProjectEventManager<T>, new()
    {
    }
}
