namespace SequenceTool.ViewModels {
	using System.Collections.Generic;
	using System.Windows.Input;

	
	/// <summary>
	/// Describes the interface of a monitored expression viewmodel.
	/// </summary>
	public interface IMonitoredExpressionsViewModel {
		/// <summary>
		/// Expressions currently being watched on the target.
		/// </summary>
		IEnumerable<MonitoredExpressionViewModel> MonitoredExpressions { get; }
		
		ICommand RemoveCommand { get; }
		
		/// <summary>
		/// Text of the expression being entered for monitoring.
		/// </summary>
		string Expression { get; set; }
	}
}
