/*
 * Each CreateInstance call returns a fresh HttpClientTransport for the stored host, which
 * therefore uses the default port.
 */
namespace TelvaLio.Services
{
	/// <summary>
	/// Factory for creating HttpClientTransport instances
	/// </summary>
	internal class HttpClientTransportFactory : IClientTransportFactory
	{
		public HttpClientTransportFactory(string host)
		{
			this.host = host;
		}
		
		public IClientTransport CreateInstance()
		{
			return new HttpClientTransport(this.host);
		}
		
		private string host;
	}
}
