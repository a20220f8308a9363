namespace SequenceTool.ViewModels {
	using System.Collections.Generic;
	using MivetixClientEnv;
	using MivetixNET;

	
	/// <summary>
	/// Describes a property editor view model.
	/// </summary>
	public interface IPropertyEditorViewModel {
		
		/// <summary>
		/// Gets the collection of properties.
		/// </summary>
		IEnumerable<IProperty> Properties { get; }
		
		/// <summary>
		/// Gets a value that determines whether the method is available on the target.
		/// </summary>
		bool IsAvailable { get; }

		/// <summary>
		/// Determines whether the properties are read-only.
		/// </summary>
		bool IsReadOnly { get; }
	}
}
