namespace SequenceTool.Models {
	using TelvaLio.Services;
	
	/// <summary>
	/// Describes the service environment interface.
	/// </summary>
	public interface IServiceEnvironment {
		/// <summary>
		/// Gets the service data.
		/// </summary>
		IServiceRecord ServiceRecord { get; }

		/// <summary>
		/// The service instance running in this environment.
		/// </summary>
		IService ServiceInstance { get; }
		
		/// <summary>
		/// Gets the TransportFactory.
		/// </summary>
		IClientTransportFactory TransportFactory { get; }
		
		/// <summary>
		/// Gets the IP address or hostname of the target.
		/// </summary>
		string TargetAddress { get; }		
	}
}
