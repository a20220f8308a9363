namespace SequenceTool.Models {
	/// <summary>
	/// Describes the sequence removed handler delegate.
	/// </summary>
	public delegate void SequenceRemovedHandler(object sender, SequenceRemovedEventArgs eventArgs);
}
