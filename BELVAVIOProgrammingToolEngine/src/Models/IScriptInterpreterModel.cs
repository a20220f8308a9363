namespace SequenceTool.Models {
	using System.Collections.Generic;
	using MivetixNET;

	/// <summary>
	/// Describes the script interpreter model interface.
	/// </summary>
	public interface IScriptInterpreterModel {
		/// <summary>
		/// Updates the current tool environment using the specified collection of tool records.
		/// </summary>
		void Update(IEnumerable<IToolRecord> toolRecords);
			
		/// <summary>
		/// Parses a script into a script object so that it can be run.
		/// </summary>
		/// <returns>null if the script could not be parsed</returns>
		IScriptObject Parse(string script, out IEnumerable<IErrorItem> errors);

		/// <summary>
		/// Create a new timing model from a script object.
		/// </summary>
		/// <returns>null if the script could not be parsed</returns>
		MivetixNET.Timing.ITimingModel CreateTimingModel(IScriptObject scriptObject);
				
		
		/// <summary>
		/// Gets the core tool record. 
		/// </summary>
		IToolRecord CoreTool { get; }
	}
}
