namespace SequenceTool.ViewModels {
	using System.Collections.Generic;
	using System.ComponentModel;
	
	
	/// <summary>
	/// Describes the property interface.
	/// </summary>
	public interface IProperty : INotifyPropertyChanged, IDataErrorInfo {
		/// <summary>
		/// Sets the property value without raising a property value change notification.
		/// </summary>
		void SetValueSilently(string value);
		
		/// <summary>
		/// Gets the name of the property.
		/// </summary>
		string Name { get; }
		
		/// <summary>
		/// Gets the description of this property.
		/// </summary>
		string Description { get; }
		
		/// <summary>
		/// Gets or sets the property value.
		/// </summary>
		string Value { get; set; }
		
		/// <summary>
		/// Gets a collection of suggested property values.
		/// </summary>
		IEnumerable<string> ValueSuggestions { get; }
		
		/// <summary>
		/// Occurs when a property value has been committed.
		/// </summary>
		event PropertyValueCommittedHandler ValueCommitted;
	}
}
