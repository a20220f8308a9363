namespace SequenceTool.Models {
	/// <summary>
	/// Describes the sequence open requested handler delegate.
	/// </summary>
	public delegate void SequenceOpenRequestedHandler(object sender, SequenceOpenRequestedEventArgs eventArgs);
}
