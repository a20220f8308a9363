namespace SequenceTool.Models {
	/// <summary>
	/// Describes the sequence added handler delegate.
	/// </summary>
	public delegate void SequenceAddedHandler(object sender, SequenceAddedEventArgs eventArgs);
}
