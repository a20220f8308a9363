namespace SequenceTool.Models {
	using MivetixClientEnv;
	using MivetixNET;
	using SequenceTool.Models.Persistence;

	/// <summary>
	/// Context through which a service records information about the client.
	/// </summary>
	public interface IServiceContext {
		/// <summary>
		/// Writes any information about the client 
		/// </summary>
		void SetData();
	}
}
