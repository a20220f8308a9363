namespace SequenceTool.ViewModels {
	using SequenceTool.Statements;

	
	/// <summary>
	/// Describes the tool box statement factory interface.
	/// </summary>
	public interface IToolBoxStatementFactory {
		
		/// <summary>
		/// Creates a statement node instance.
		/// </summary>
		StatementNode CreateStatement();
		
		/// <summary>
		/// Gets the StatementFactory that created this factory object.
		/// </summary>
		StatementFactory StatementFactory { get; }
	}
}
