namespace SequenceTool.Models {
	using System;
	using MivetixNET;
	using MivetixClientEnv.LPI;

	
	/// <summary>
	/// Describes the monitored expression interface.
	/// </summary>
	public interface IMonitoredExpression {
		/// <summary>
		/// Gets the status of the monitored expression.
		/// </summary>
		MonitoredExpressionStatus Status { get; }
		
		/// <summary>
		/// Gets the current value of the monitored expression.
		/// </summary>
		MivetixNET.Value Value { get; }

		/// <summary>
		/// Occurs when the status of the monitored value has changed.
		/// </summary>
		event EventHandler StatusChanged;
		
		/// <summary>
		/// Occurs when the value of the monitored expression has changed.
		/// </summary>
		event EventHandler ValueChanged;
	}
}
