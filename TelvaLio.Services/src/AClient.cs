using System;
using System.Collections.Generic;

namespace TelvaLio.Services
{
	/// <summary>
	/// A abstract base for implementing concrete service observers
	/// </summary>
	public class AClient
	{
		/// <summary>
		/// A new transport is created per connect call, so reconnecting replaces the previous one.
		/// </summary>
		private IClientTransportFactory transportFactory;
		private IClientTransport transport;
		private IServiceRecord serviceRecord;
		private string typeId;
		private Version minVersion;
		private Version maxVersion;
		/// <summary>
		/// Not used by the members shown here.
		/// </summary>
		private const int DefaultTimeout = 3000;
		
		/// <summary>
		/// Constructor for concrete service observers.
		/// </summary>
		/// <param name="transportFactory">
		/// The factory to use for creating transports
		/// </param>
		/// <param name="typeId">
		/// The typeId of the service
		/// </param>
		/// <param name="minVersion">
		/// The minimum service version which this observer is compatible with.
		/// </param>
		/// <param name="maxVersion">
		/// The maximum service version which this observer is compatible with.
		/// </param>
		public AClient(IClientTransportFactory transportFactory, string typeId, Version minVersion, Version maxVersion)
		{
			this.transportFactory = transportFactory;
			this.typeId = typeId;
			this.minVersion = minVersion;
			this.maxVersion = maxVersion;
		}
		
		/// <summary>
		/// Picks the single service whose type matches typeId.
		/// </summary>
		public void Connect(TimeoutType timeout = TimeoutType.LongTimeout)
		{
			DoConnect(timeout);
		}
		
		/// <summary>
		/// Picks a service by its id, which must still match typeId.
		/// </summary>
		public void Connect(string id, TimeoutType timeout = TimeoutType.LongTimeout)
		{
			DoConnect(timeout, id);
		}
		
		/// <summary>
		/// Set only at the end of DoConnect, so a failed connect leaves the client unconnected.
		/// </summary>
		public bool IsConnected
		{
			get { return transport != null; }
		}
		
		/// <summary>
		/// Executes a service operation.
		/// 
		/// Needs to be called from the implementing class inheriting from AClient
		/// 
		/// Throws ServiceException on transport or logic errors
		/// </summary>
		protected OperationResult Execute(string operationName, params Parameter[] parameters)
		{
			CheckConnect();
			
			return transport.Execute(this.ServiceRecord, operationName, parameters);
		}
		
		/// <summary>
		/// timeout is passed to the transport unchanged; the other overload uses the transport
		/// default.
		/// </summary>
		protected OperationResult Execute(string operationName, int timeout, params Parameter[] parameters)
		{
			CheckConnect();
			
			return transport.Execute(this.ServiceRecord, operationName, timeout, parameters);
		}
		
		/// <summary>
		/// Executes a service download operation.
		/// 
		/// Needs to be called from the implementing class inheriting from AClient
		/// 
		/// Throws ServiceException on transport or logic errors
		/// </summary>
		protected IDownloadModel Download(string operationName, IEnumerable<DataItem> items)
		{
			CheckConnect();
			
			return transport.Download(this.ServiceRecord, operationName, items);
		}
		
		protected IServiceRecord ServiceRecord
		{
			get { return this.serviceRecord; }
		}
		
		/// <summary>
		/// Raises InvalidOperationException rather than a ServiceException, because calling before
		/// Connect is a caller error.
		/// </summary>
		private void CheckConnect()
		{
			if (!IsConnected)
			{
				throw new InvalidOperationException("Not connected");
			}
		}
		
		/// <summary>
		/// All lookups and version checks finish before any field is written, so an exception
		/// leaves a previous connection in place.
		/// </summary>
		private void DoConnect(TimeoutType timeout, string id = null)
		{
			IClientTransport newTransport = transportFactory.CreateInstance();
			
			// Throws TransportException or VersionException when the device cannot be reached or
			// is incompatible.
			newTransport.Connect(timeout);
			
			IServiceRecord anRecord;
			if (id != null)
			{
				anRecord = newTransport.GetService(id);
				
				if (anRecord != null)
				{
					// An id belonging to a different service type is rejected like an unsupported
					// remote.
					if (anRecord.TypeId != this.typeId)
					{
						System.Diagnostics.Trace.TraceError(
							string.Format("Service with {0} found but its type id doesn't match the expected type id. Expected: {1}, Actual: {2}",
							              id, this.typeId, anRecord.TypeId));
						throw new VersionException(VersionExceptionReason.RemoteUnsupported);
					}
				}
				else
				{
					System.Diagnostics.Trace.TraceError("No service with id {0}", id);
					throw new VersionException(VersionExceptionReason.RemoteUnsupported);
				}
			}
			else
			{
				// Null here means no match or several matches; both are reported as unsupported.
				anRecord = newTransport.GetServiceOfType(this.typeId);
				if (anRecord == null)
				{
					System.Diagnostics.Trace.TraceError("No unique service of type {0} was found", this.typeId);
					throw new VersionException(VersionExceptionReason.RemoteUnsupported);
				}
			}
			
			// Must run before the fields are assigned so an out-of-range service never becomes the
			// active one.
			AcceptVersion(anRecord);
			
			System.Diagnostics.Trace.Assert(anRecord != null);
			this.transport = newTransport;
			this.serviceRecord = anRecord;
		}
		
		/// <summary>
		/// Accepts min &lt;= remote &lt; max. When min equals max, that exact version is accepted,
		/// e.g. min = max = 1.0.0 accepts 1.0.0.
		/// </summary>
		private void AcceptVersion(IServiceRecord serviceRecord)
		{
			// Version.CompareTo treats unset build or revision parts as lower, so 1.0 sorts before
			// 1.0.0.
			if (serviceRecord.ServiceVersion.CompareTo(this.minVersion) < 0)
			{
				System.Diagnostics.Trace.TraceError(
					string.Format("Service version found to be ancient. Remote version is {0}. Oldest allowed version is {1}",
					              serviceRecord.ServiceVersion.ToString(), minVersion.ToString()));
				throw new VersionException(VersionExceptionReason.RemoteAncient);
			}
			else if (serviceRecord.ServiceVersion.CompareTo(this.maxVersion) >= 0 &&	// treat max version as exlusive 
			         ((this.minVersion.CompareTo(this.maxVersion) != 0) ||	// allow equal min/ max to pass test
			          (serviceRecord.ServiceVersion.CompareTo(maxVersion) != 0))) // allow equal max/ remote version to pass test
			{
				System.Diagnostics.Trace.TraceError(
					string.Format("Service version found to be futuristic. Remote version is {0}. Newest allowed version is {1} ",
					              serviceRecord.ServiceVersion.ToString(), maxVersion.ToString()));
				throw new VersionException(VersionExceptionReason.RemoteFuturistic);
			}
		}
	}
}
