namespace SequenceTool.ViewModels {
	using System.Collections.Generic;
	using MivetixClientEnv;
	using MivetixNET;

	
	/// <summary>
	/// Describes a manual control tool view model.
	/// </summary>
	public interface IManualControlToolViewModel {
		
		/// <summary>
		/// Gets the name of the tool.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Gets the collection of methods belong to the tool.
		/// </summary>
		IEnumerable<IManualControlMethodViewModel> Methods { get; }
	}
}
