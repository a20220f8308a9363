/*
 * Connects to a service host over HTTP and hands service lookups, operations and downloads to a
 * client implementation chosen by version. Connect sends a ping request, reads the serializer and
 * server versions from the root element of the XML reply, and asks each registered implementation
 * factory in turn whether it supports both. The first factory that does builds the implementation,
 * which is kept only if its own Connect returns true. Every other public member checks that an
 * implementation is held and then delegates to it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Net;
using System.Linq;

namespace TelvaLio.Services
{
	/// <summary>
	/// Client transport using the HTTP protocol.
	/// </summary>
	internal class HttpClientTransport : IClientTransport
	{
		/// <summary>
		/// Used when only a host is given, which is how HttpClientTransportFactory builds every
		/// instance.
		/// </summary>
		private const int DEFAULT_PORT = 2000;
		private const int DEFAULT_OPERATION_TIMEOUT = 10000;
		
		/// <summary>
		/// Searched in order by Connect, and the first factory that accepts both versions wins.
		/// </summary>
		private static readonly AClientImplFactory[] IMPL_FACTORIES = { new TelvaLio.Services.V1_0.Factory() };
		
		public HttpClientTransport(string host)
			: this(host, DEFAULT_PORT)
		{
		}
		
		public HttpClientTransport(string host, int port)
		{
			this.host = host;
			this.port = port;
		}
		
		public void Connect(TimeoutType timeout)
		{
			// Nothing here clears the implementation, so an instance connects at most once;
			// AClient creates a new transport for each connect.
			if (IsConnected)
			{
				throw new InvalidOperationException("Already connected");
			}
			
			// The TimeoutType value is cast to int and used directly as the request timeout.
			HttpXmlResponse response = HttpUtil.SendRequest(HttpUtil.MakePingUri(this.host, this.port), (int)timeout);
			if (response.Status == HttpStatusCode.OK)
			{
				XmlDocument document = response.Document;
				XmlNode servicesNode = document.DocumentElement;
				Version serializerVersion =
					Util.ParseVersionString(servicesNode.Attributes.GetNamedItem("serializerVersion").Value);
				Version serverVersion =
					Util.ParseVersionString(servicesNode.Attributes.GetNamedItem("version").Value);
				
				if(serializerVersion != null && serverVersion != null)
				{
					// Match serializer implementation to serializer version description.
					AClientImplFactory impl = IMPL_FACTORIES.FirstOrDefault(f => f.IsSupportedVersions(serializerVersion, serverVersion));
					if(impl != null)
					{
						IClientImpl concreteImpl = impl.CreateInstance(this.host, this.port, serializerVersion, serverVersion);
		
						if(concreteImpl.Connect())
						{
							this.impl = concreteImpl;
							return;
						}
					}
					else
					{
						System.Diagnostics.Trace.TraceWarning("Incompatible transport firmware. Server serializer version is {0}, server version is {1}",
						                                      serializerVersion.ToString(), serverVersion.ToString());
						throw new VersionException(VersionExceptionReason.RemoteUnsupported);
					}
				}
			}
			else
			{
				// A non-OK status fails here, including the InternalServerError that HttpUtil
				// reports for unreachable hosts or unparsable XML.
				throw new TransportException();
			}
		}
		
		public IEnumerable<IServiceRecord> GetServices()
		{
			CheckConnected();
			return this.impl.GetServices();
		}
		
		public IServiceRecord GetServiceOfType(string typeId)
		{
			CheckConnected();
			return this.impl.GetServiceOfType(typeId);
		}
		
		public IServiceRecord GetService(string id)
		{
			CheckConnected();
			return this.impl.GetService(id);
		}
		
		public OperationResult Execute(IServiceRecord serviceRecord, string operationName, params Parameter[] parameters)
		{
			// Calls without an explicit timeout use DEFAULT_OPERATION_TIMEOUT.
			return Execute(serviceRecord, operationName, DEFAULT_OPERATION_TIMEOUT, parameters);
		}
		
		public OperationResult Execute(IServiceRecord serviceRecord, string operationName, int timeout, params Parameter[] parameters)
		{
			CheckConnected();
			return this.impl.Execute(serviceRecord, operationName, timeout, parameters);
		}
		
		public IDownloadModel Download(IServiceRecord serviceRecord, string operationName, IEnumerable<DataItem> items)
		{
			CheckConnected();
			return this.impl.Download(serviceRecord, operationName, items);
		}
		
		public bool IsConnected
		{
			get
			{
				return this.impl != null;
			}
		}
		
		private void CheckConnected()
		{
			if (this.impl == null)
			{
				throw new InvalidOperationException("Not connected");
			}
		}
		
		private IClientImpl impl;
		private string host;
		private int port;
	}
}
