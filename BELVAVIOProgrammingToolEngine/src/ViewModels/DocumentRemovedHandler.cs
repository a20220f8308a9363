namespace SequenceTool.ViewModels {
	/// <summary>
	/// Describes the document removed event handler delegate.
	/// </summary>
	public delegate void DocumentRemovedHandler(object sender, DocumentRemovedEventArgs eventArgs);
}
