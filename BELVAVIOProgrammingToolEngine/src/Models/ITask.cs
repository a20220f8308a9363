namespace SequenceTool.Models {
	using MivetixClientEnv.LPI.V3_0;


	/// <summary>
	/// Describes the task completion handler delegate.
	/// </summary>
	public delegate void TaskCompletionHandler(object sender, TaskCompletionEventArgs eventArgs);

	/// <summary>
	/// Describes the task interface.
	/// </summary>
	public interface ITask {
		/// <summary>
		/// Retrieves a value that determines if the task can be cancelled.
		/// </summary>
		bool IsCancelSupported { get; }
	
		/// <summary>
		/// Commences execution of the task.
		/// </summary>
		void Run();

		/// <summary>
		/// Attempts to cancel execution of the task.
		/// </summary>
		void Cancel();
		
		/// <summary>
		/// Occurs when execution of the task completes.
		/// </summary>
		event TaskCompletionHandler Completion;
	}
}
