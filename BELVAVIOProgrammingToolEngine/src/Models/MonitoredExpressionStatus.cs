namespace SequenceTool.Models {
	
	/// <summary>
	/// Enumerates monitored expression statuses.
	/// </summary>
	public enum MonitoredExpressionStatus {		
		/// <summary>
		/// Specifies that the monitored expression is not registered on the target.
		/// </summary>
		NotRegistered,

		/// <summary>
		/// Specifies that the monitored expression is idle.
		/// </summary>
		Idle,

		/// <summary>
		/// Specifies that the monitored expression is active.
		/// </summary>
		Active,

		/// <summary>
		/// Specifies that the monitored expression is invalid.
		/// </summary>
		Invalid,

		/// <summary>
		/// Specifies that the monitored expression has side effects.
		/// </summary>
		HasSideEffects,
	}
}
