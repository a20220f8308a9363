namespace SequenceTool.Models.Persistence {
	using System.Collections.Generic;

	
	/// <summary>
	/// Describes a data structure that can store serialized data.
	/// </summary>
	public interface ISection {
		/// <summary>
		/// Gets the name identifier of this section.
		/// </summary>
		string Name { get; }
		
		/// <summary>
		/// Gets or sets the simple value of this section.
		/// </summary>
		/// <remarks>
		/// A simple value is optional but a section without a simple value may not have subsections (see HasSections property).
		/// </remarks>
		string Value { get; set; }
		
		/// <summary>
		/// Determines if this section has subsections.
		/// </summary>
		bool HasSections { get; }
		
		/// <summary>
		/// Finds subsections of this section that match a name.
		/// </summary>
		IList<ISection> FindSections(string name);
		
		/// <summary>
		/// Appends a section to this section.
		/// </summary>
		ISection AddSection(string name);
		
		/// <summary>
		/// Appends a section to this section.
		/// </summary>
		ISection AddSection(string name, string value);
	}
}
