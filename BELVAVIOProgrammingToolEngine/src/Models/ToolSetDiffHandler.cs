namespace SequenceTool.Models {
	/// <summary>
	/// Describes the tool set diff handler delegate.
	/// </summary>
	public delegate void ToolSetDiffHandler(object sender, ToolSetDiffEventArgs eventArgs);
}
