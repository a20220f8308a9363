namespace SequenceTool.Models
{
    public class ExpressionSuggestionsInvalidatedEventManager : ExpressionEventManager<ExpressionSuggestionsInvalidatedEventManager>
    {
        protected override void Subscribe(IExpressionModel model)
        {
            model.ExpressionSuggestionsInvalidated += OnEvent;
        }

        protected override void Unsubscribe(IExpressionModel model)
        {
            model.ExpressionSuggestionsInvalidated -= OnEvent;
        }
    }
}
