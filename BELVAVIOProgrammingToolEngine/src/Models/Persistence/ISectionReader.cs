namespace SequenceTool.Models.Persistence {
	using System.IO;
	
	
	/// <summary>
	/// Describes a reader of serialized sections.
	/// </summary>
	public interface ISectionReader {
		/// <summary>
		/// Reads a section from a data stream.
		/// </summary>
		ISection Read(Stream inStream);
	}
}
