namespace SequenceTool.Models {
	/// <summary>
	/// Describes the sequence updated handler delegate.
	/// </summary>
	public delegate void SequenceUpdatedHandler(SequenceUpdatedEventArgs eventArgs);
}
