namespace SequenceTool.Models {
	using System.Windows.Media;
	using TelvaLio.Services;
	
	/// <summary>
	/// Describes a service factory interface.
	/// </summary>
	public interface IServiceFactory {		
		/// <summary>
		/// Creates a new instance of the service this factory describes, identified by Id.
		/// </summary>
		IService CreateService();
		
		/// <summary>
		/// Gets the identifier of the service.
		/// </summary>
		string Id { get; }
		
		/// <summary>
		/// Gets the name of the service.
		/// </summary>
		string Title { get; }
		
		/// <summary>
		/// Gets the icon for the service.
		/// </summary>
		ImageSource Icon { get; }
	}
}
