/*
 * Delegate type of the ValueCommitted event that IProperty declares.
 */
namespace SequenceTool.ViewModels {
	public delegate void PropertyValueCommittedHandler(object sender, PropertyValueCommittedEventArgs eventArgs);
}
