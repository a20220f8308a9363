namespace SequenceTool.Models {
	using System.Collections.Generic;
	using System.Windows.Media;
	using TelvaLio.Services;

	
	/// <summary>
	/// Describes the service manager interface.
	/// </summary>
	public interface IServiceManager {
		/// <summary>
		/// Registers a service with the service manager.
		/// </summary>
		void RegisterService(IServiceFactory factory);
		
		/// <summary>
		/// Starts the service described by the given record.
		/// </summary>
		void StartService(IServiceRecord service);
		
		/// <summary>
		/// Title and icon are looked up for a service record among the registered factories.
		/// </summary>
		string GetServiceTitle(IServiceRecord service);

		ImageSource GetServiceIcon(IServiceRecord service);		

		/// <summary>
		/// The service records known to the manager.
		/// </summary>
		IEnumerable<IServiceRecord> Services { get; }
	}
}
