namespace TelvaLio.Services
{
	/// <summary>
	/// Helper class to create concrete instances of client transports.
	/// </summary>
	public class TransportFactories
	{
		/// <summary>
		/// Creates a factory for HttpClientTransport instances that operates on the given host.
		/// </summary>
		/// <param name="host">
		/// A <see cref="System.String"/>
		/// </param>
		/// <returns>
		/// A concrete client transport factory for HttpClientTransport
		/// </returns>
		public static IClientTransportFactory CreateForHttp(string host)
		{
			// No connection is made here; each transport connects when Connect is called on it.
			return new HttpClientTransportFactory(host);
		}
	}
}
