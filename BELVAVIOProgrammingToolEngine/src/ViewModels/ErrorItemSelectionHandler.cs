namespace SequenceTool.ViewModels {
	/// <summary>
	/// Describes the error item slection handler delegate.
	/// </summary>
	public delegate void ErrorItemSelectionHandler(ErrorItemViewModel item);
}
