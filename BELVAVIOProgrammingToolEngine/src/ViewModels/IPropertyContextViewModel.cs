namespace SequenceTool.ViewModels {
	using System.Windows.Media;

	
	/// <summary>
	/// Describes the property context view model interface.
	/// </summary>
	public interface IPropertyContextViewModel {
		
		/// <summary>
		/// Gets the name of this property context.
		/// </summary>
		string Name { get; }
		
		/// <summary>
		/// Gets the description of this property context.
		/// </summary>
		string Description { get; }

		/// <summary>
		/// Gets the icon of this property context.
		/// </summary>
		ImageSource Icon { get; }
	}
}
