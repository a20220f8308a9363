namespace SequenceTool.ViewModels {
	/// <summary>
	/// Describes the document added event handler delegate.
	/// </summary>
	public delegate void DocumentAddedHandler(object sender, DocumentAddedEventArgs eventArgs);
}
