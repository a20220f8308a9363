using System;

namespace TelvaLio.Services
{
	/// <summary>
	/// Base exception for all service related exceptions
	/// </summary>
	public class ServiceException : Exception
	{
		/// <summary>
		/// Parameterless form leaves the message to the base Exception default; derived types such
		/// as TransportException rely on it.
		/// </summary>
		public ServiceException()
		{
		}
		
		public ServiceException(string message)
			: base(message)
		{
		}
	}
}
