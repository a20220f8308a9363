/*
 * Delegate for events raised when an expression property's expression changes.
 */
namespace SequenceTool.ViewModels {
	public delegate void ExpressionPropertyExpressionChangedHandler(object sender, ExpressionPropertyExpressionChangedEventArgs eventArgs);
}
