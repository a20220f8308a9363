using System;

namespace TelvaLio.Services
{
	/// <summary>
	/// Exception for general transport errors
	/// </summary>
	public class TransportException : ServiceException
	{
		/// <summary>
		/// Thrown without a message when the ping request does not come back with HTTP 200.
		/// </summary>
		public TransportException()
		{
		}
		
		public TransportException(string message)
			: base(message)
		{
		}
	}
}
