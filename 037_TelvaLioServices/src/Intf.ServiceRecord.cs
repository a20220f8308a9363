using System;


namespace TelvaLio.Services {
    class ServiceRecord : IServiceRecord {
        /// <summary>
        /// Create an instance with the specified record ids and version.
        /// </summary>
        /// <param name="typeId">the service type id</param>
        /// <param name="id">the service id</param>
        /// <param name="version">the service version</param>
        public ServiceRecord(string typeId, string id, Version version) {
            TypeId = typeId;
            Id = id;
            Version = version;
        }
        
        public string TypeId { get; private set; }
        public string Id { get; private set; }
        public Version Version { get; private set; }
    }

}
