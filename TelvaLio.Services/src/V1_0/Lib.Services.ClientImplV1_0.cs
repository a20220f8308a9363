/*
 * Carries out service calls over HTTP for V1.0 servers. It builds request URIs with HttpUtil,
 * sends them with a timeout, and turns the XML replies into OperationResult instances or typed
 * exceptions. GetServices fetches the service list and accepts it only when the reply's serializer
 * and version attributes match. GetServiceOfType and GetService filter that list. There is no
 * persistent connection: every call is an independent request, and the only state is the host,
 * port and server version.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Net;
using System.Linq;


namespace TelvaLio.Services.V1_0 {

    class ClientImpl : IClientImpl {
        /// <summary>
        /// Create an instance with the given parameters.
        /// </summary>
        /// <param name="host">the Telvalio host name</param>
        /// <param name="port">the Telvalio port</param>
        /// <param name="serializerVersion">the serializer version</param>
        /// <param name="serverVersion">the server version</param>
        public ClientImpl(string host, int port, Version serializerVersion, Version serverVersion) {
            this.host = host;
            this.port = port;
            this.serverVersion = serverVersion;
        }

        // Private members ///////////////////////////////////////////////////////

        private string host;
        private int port;
        /// <summary>
        /// The service list reply's version attribute must equal this exactly, not merely fall in
        /// the range the factory accepts.
        /// </summary>
        private Version serverVersion;
        
        /// <summary>
        /// These three constants define the version window that Factory.IsSupportedVersions checks
        /// before creating an instance.
        /// </summary>
        public static readonly Version COMPATIBLE_SERIALIZER_VERSION = new Version(1, 0, 0);

        public static readonly Version MIN_SERVER_VERSION = new Version(1, 0, 0);

        public static readonly Version MAX_SERVER_VERSION = new Version(2, 0, 0);

        // Interface members /////////////////////////////////////////////////////

        /// <summary>
        /// Connect to the Telvalio server.
        /// </summary>
        /// <returns>
        /// true if successful, false if not
        /// </returns>
        public bool Connect() {
            // no-op for this class
            return true;
        }

        /// <summary>
        /// Get the services available on the system.
        /// </summary>
        /// <returns>
        /// A collection of services or null if there is an error
        /// </returns>
        public IEnumerable<IServiceRecord> GetServices() {
            IEnumerable<IServiceRecord> result = null;

            // The service list request always allows 1000 ms.
            Uri uri = HttpUtil.MakeListUri(host, port);
            HttpXmlResponse response = HttpUtil.SendRequest(uri, 1000);
            // A non-OK status or a version mismatch yields null, not an exception.
            // GetServiceOfType and GetService turn that null into a TransportException.
            if (response.Status == HttpStatusCode.OK && IsValidResponseVersion(response, serverVersion)) {
                XmlNode documentElement = response.Document.DocumentElement;
                XmlNodeList services = documentElement.SelectNodes("services/service");
                IList<IServiceRecord> serviceRecords = new List<IServiceRecord>();
                foreach (XmlNode nodeService in services) {
                    string serviceTypeId = nodeService.Attributes.GetNamedItem("typeId").Value;
                    string serviceId = nodeService.Attributes.GetNamedItem("id").Value;
                    string rawVersion = nodeService.Attributes.GetNamedItem("version").Value;
                    Version version;
                    // A service with an unparsable version is skipped with a warning, and the
                    // remaining services are still returned.
                    if (!Version.TryParse(rawVersion, out version)) {
                        Trace.TraceWarning(string.Format("Invalid service version: {0}", rawVersion));
                        continue;
                    }
                    serviceRecords.Add(new ServiceRecord(serviceTypeId, serviceId, version));
                }
                result = serviceRecords;
            }

            return result;
        }

        /// <summary>
        /// Get a service on the system with the specified type id.
        /// </summary>
        /// <param name="typeId">the service type id</param>
        /// <returns>
        /// A IServiceRecord instance.
        /// </returns>
        /// <exception cref="TelvaLio.Services.TransportException">
        /// if no service list could be retrieved. 
        /// </exception>
        public IServiceRecord GetServiceOfType(string typeId) {
            IServiceRecord result = null;

            IEnumerable<IServiceRecord> services = GetServices();
            if (services != null) {
                // The type id is compared exactly. Zero matches give null, and more than one match
                // logs a warning and also gives null rather than picking one.
                IEnumerable<IServiceRecord> matches = services.Where(s => s.TypeId == typeId);
                int count = matches.Count();
                if (count == 1) {
                    result = matches.First();
                }
                else if (count > 1) {
                    Trace.TraceWarning(string.Format("Multiple service records with type id '{0}'", typeId));
                }
            }
            else {
                throw new Services.TransportException("Unable to get service list");
            }

            return result;
        }

        /// <summary>
        /// Get a service on the system with the specified id.
        /// </summary>
        /// <param name="id">the service id</param>
        /// <returns>
        ///  A IServiceRecord instance.
        /// </returns>
        /// <exception cref="TelvaLio.Services.TransportException">
        /// if no service list could be retrieved. 
        /// </exception>
        public IServiceRecord GetService(string id) {
            IServiceRecord result = null;

            IEnumerable<IServiceRecord> services = GetServices();
            if (services != null) {
                // The first record with an exactly equal id is returned, or null if there is none.
                result = services.FirstOrDefault(s => s.Id == id);
            }
            else {
                throw new Services.TransportException("Unable to get service list");
            }

            return result;
        }

        /// <summary>
        /// Execute a service operation
        /// </summary>
        /// <param name="serviceRecord">the service record for the service </param>
        /// <param name="operationName">the name of the operation to execute</param>
        /// <param name="timeout">the operation timeout in milliseconds</param>
        /// <param name="parameters">the operation parameters</param>
        /// <returns>
        /// The result of executing the service operation.
        /// </returns>
        /// <exception cref="TelvaLio.Services.TransportException">if there is a transport issue</exception>
        /// <exception cref="TelvaLio.Services.OperationLogicException">if there is a logic error in the client request or service response</exception>
        /// <exception cref="TelvaLio.Services.OperationRuntimeException">if there is runtime service error</exception>
        public OperationResult Execute(IServiceRecord serviceRecord, string operationName, int timeout, params Parameter[] parameters) {
            // Create the Uri for the request
            Uri uri = HttpUtil.MakeOperationUri(host, port, serviceRecord, operationName, parameters);
            
            // Send the request and get the response
            HttpXmlResponse response = HttpUtil.SendRequest(uri, timeout);
            
            // Process the response
            return ProcessResponse(serviceRecord, operationName, response);
        }
        
        public IDownloadModel Download(IServiceRecord serviceRecord, string operationName, IEnumerable<DataItem> items) {
            // This only builds the download model from the connection details and items. No data
            // is transferred here.
            return new HttpDownloadModel(host, port, serviceRecord, operationName, items);
        }

        // Private methods ///////////////////////////////////////////////////////

        private bool IsValidResponseVersion(HttpXmlResponse response, Version expectedVersion) {
            bool valid = false;

            XmlNode documentElement = response.Document.DocumentElement;
            // The serializer attribute is checked first. The version attribute is parsed only when
            // the serializer is exactly 1.0.0.
            Version serializerVersion = Util.ParseVersionString(documentElement.Attributes.GetNamedItem("serializerVersion").Value);
            if (serializerVersion != null && serializerVersion.CompareTo(COMPATIBLE_SERIALIZER_VERSION) == 0) {
                Version version = Util.ParseVersionString(documentElement.Attributes.GetNamedItem("version").Value);
                // For example, a reply reporting 1.2.0 is rejected when serverVersion is 1.0.0,
                // even though 1.2.0 lies inside the supported range.
                valid = version != null && version.CompareTo(expectedVersion) == 0;
            }

            return valid;
        }

        private OperationResult ProcessResponse(IServiceRecord serviceRecord, string operationName, HttpXmlResponse response) {
            OperationResult result = null;

            // The OperationResult returns for success and some failures
            if (!response.IsEmpty) {
                // Only 200 yields a result. 400 and 500 become logic exceptions, and 503 becomes a
                // runtime exception. Any other status is logged and also becomes a runtime
                // exception. The reply document of every failure is discarded.
                switch (response.Status) {
                    case HttpStatusCode.OK:
                        result = new OperationResult(serviceRecord, operationName, response.Document);
                        break;
                    case HttpStatusCode.BadRequest:
                        throw new OperationLogicException(serviceRecord, operationName, "Request logic exception");
                    case HttpStatusCode.InternalServerError:
                        throw new OperationLogicException(serviceRecord, operationName, "Remote logic exception");
                    case HttpStatusCode.ServiceUnavailable:
                        throw new OperationRuntimeException(serviceRecord, operationName, "Unknown remote runtime error");
                    default:
                        // No other expected common HTTP error codes
                        Trace.TraceWarning("Unexpected service result: " + response.Status.ToString());
                        throw new OperationRuntimeException(serviceRecord, operationName);
                }
            }
            else {
                // Can't get a response from remote service
                throw new TransportException();
            }

            // Every path except OK throws, so a result always exists here.
            Trace.Assert(result != null);
            return result;
        }

        private OperationStatus OperationStatusFromHttpResponse() {
            return OperationStatus.OK;
        }
    }
}
