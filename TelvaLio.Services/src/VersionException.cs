using System;

namespace TelvaLio.Services
{
	/// <summary>
	/// Exception is thrown when trying to connect to a service that is not compatibly versioned
	/// </summary>
	public class VersionException : ServiceException
	{
		/// <summary>
		/// The message is optional, so callers can throw with only a reason and rely on Reason to
		/// tell the failure kind apart.
		/// </summary>
		public VersionException(VersionExceptionReason reason, string message = null)
			: base(message)
		{
			this.Reason = reason;
		}
		
		public VersionExceptionReason Reason { get; private set; }
	}
}
