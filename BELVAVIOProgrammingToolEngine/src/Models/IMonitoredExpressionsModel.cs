namespace SequenceTool.Models {
	
	/// <summary>
	/// Describes the interface of a monitored expressions model.
	/// </summary>
	public interface IMonitoredExpressionsModel {
		/// <summary>
		/// Registers an expression source for monitoring.
		/// </summary>
		/// <remarks>
		/// The Monitor method is the factory of monitored expression objects.
		/// </remarks>
		IMonitoredExpression Monitor(string expressionSource);
		
		/// <summary>
		/// Updates the expression's source without recreating the monitored expression.
		/// </summary>
		void UpdateMonitored(IMonitoredExpression expression, string expressionSource);
		
		/// <summary>
		/// Unregisters a previously registered monitored expression.
		/// </summary>
		void Unmonitor(IMonitoredExpression expression);
	}
}
