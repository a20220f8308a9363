namespace SequenceTool.Models {
	/// <summary>
	/// Describes the sequences changed handler delegate.
	/// </summary>
	public delegate void SequencesChangedHandler(object sender, SequencesChangedEventArgs eventArgs);
}
