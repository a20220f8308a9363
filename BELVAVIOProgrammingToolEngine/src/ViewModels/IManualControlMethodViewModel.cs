namespace SequenceTool.ViewModels {
	using MivetixClientEnv;
	using MivetixNET;

	
	/// <summary>
	/// Describes an manual control method view model.
	/// </summary>
	public interface IManualControlMethodViewModel {
		
		/// <summary>
		/// Gets the name of the method.
		/// </summary>
		string Name { get; }
		
		/// <summary>
		/// Gets the name of the tool to which this method belongs.
		/// </summary>
		string ToolName { get; }
		
		/// <summary>
		/// Gets the collection of properties for the method.
		/// </summary>
		IPropertyEditorViewModel Properties { get; }
	}
}
