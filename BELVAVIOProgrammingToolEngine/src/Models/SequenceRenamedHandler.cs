namespace SequenceTool.Models {
	/// <summary>
	/// Describes the sequence renamed handler delegate.
	/// </summary>
	public delegate void SequenceRenamedHandler(object sender, SequenceRenamedEventArgs eventArgs);
}
