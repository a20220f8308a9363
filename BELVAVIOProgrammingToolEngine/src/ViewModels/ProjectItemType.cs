namespace SequenceTool.ViewModels {
	/// <summary>
	/// Enumerates project item types.
	/// </summary>
	public enum ProjectItemType {
		/// <summary>
		/// Specifies that a project item is a configuration.
		/// </summary>
		Configuration,
		/// <summary>
		/// Specifies that a project item is a project.
		/// </summary>
		Project,
		/// <summary>
		/// Specifies that a project item is a sequence.
		/// </summary>
		Sequence,
	}
}
