namespace SequenceTool.Models
{
    /// <summary>
    /// Weak subscription to an event of the expression model.
    /// </summary>
    public abstract class ExpressionEventManager<T> : SourceEventManager<IExpressionModel, T> where T : ExpressionEventManager<T>, new()
    {
    }
}
