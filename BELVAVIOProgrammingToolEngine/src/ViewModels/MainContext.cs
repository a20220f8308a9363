namespace SequenceTool.ViewModels {
	/// <summary>
	/// Enumerates main context types.
	/// </summary>
	/// <remarks>
	/// Within the scope of the main UI, a context identifies the role of the document currently being displayed.
	/// </remarks>
	public enum MainContext {
		/// <summary>
		/// Specifies a general editing context.
		/// </summary>
		Editor,
		
		/// <summary>
		/// Specifies the project error list.
		/// </summary>
		Errors,
		
		/// <summary>
		/// Specifies an unknown context.
		/// </summary>
		Other,
	}
}
