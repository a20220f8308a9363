using System;

namespace TelvaLio.Services
{
	/// <summary>
	/// A helper class to keep track of services. Implementation is used internally.
	/// </summary>
	internal partial class ServiceRecord : IServiceRecord
	{
		/// <summary>
		/// Fields are stored without checks; a null ServiceVersion would make AClient version
		/// checks throw.
		/// </summary>
		public ServiceRecord(string typeId, string id, Version serviceVersion)
		{
			this.TypeId = typeId;
			this.Id = id;
			this.ServiceVersion = serviceVersion;
			this.Version = serviceVersion;
		}
		
		public string TypeId { get; private set; }
		
		public string Id { get; private set; }
		
		public Version ServiceVersion { get; private set; }
	}
}
