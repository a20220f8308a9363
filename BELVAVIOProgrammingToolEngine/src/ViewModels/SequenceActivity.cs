namespace SequenceTool.ViewModels {
	/// <summary>
	/// Enumerates sequence view activity states.
	/// </summary>
	public enum SequenceActivity {
		/// <summary>
		/// Specifies that the sequence view is in the editing state.
		/// </summary>
		Editing,
		
		/// <summary>
		/// Specifies that the sequence view represents a running sequencer.
		/// </summary>
		FollowingRunning,
		
		/// <summary>
		/// Specifies that the sequence view represents a pausing sequencer.
		/// </summary>
		FollowingPausing,
		
		/// <summary>
		/// Specifies that the sequence view represents a paused sequencer.
		/// </summary>
		FollowingPaused
	}
}
