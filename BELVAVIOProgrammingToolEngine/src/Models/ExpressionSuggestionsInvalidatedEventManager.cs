/*
 * Connects listeners to an expression model's ExpressionSuggestionsInvalidated event, forwarding
 * it through the base class's OnEvent.
 */
namespace SequenceTool.Models
{
    public class ExpressionSuggestionsInvalidatedEventManager : ExpressionEventManager<ExpressionSuggestionsInvalidatedEventManager>
    {
        protected override void Subscribe(IExpressionModel model)
        {
            model.ExpressionSuggestionsInvalidated += OnEvent;
        }
    }
}
