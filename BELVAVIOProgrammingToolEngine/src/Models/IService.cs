namespace SequenceTool.Models {
	/// <summary>
	/// Describes a service interface.
	/// </summary>
	public interface IService {
		/// <summary>
		/// Starts the service.
		/// </summary>
		void Start(IServiceEnvironment serviceContext);
	}
}
