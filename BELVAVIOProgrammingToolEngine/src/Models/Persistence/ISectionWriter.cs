namespace SequenceTool.Models.Persistence {
	using System.IO;
	
	
	/// <summary>
	/// Describes a writer of serialized sections.
	/// </summary>
	public interface ISectionWriter {
		/// <summary>
		/// Writes a section to a data stream.
		/// </summary>
		void Write(Stream outStream, ISection root);
	}
}
