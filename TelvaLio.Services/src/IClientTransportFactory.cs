/*
 * Creates transports; Client receives a factory in its constructor and passes it to its base
 * class.
 */
namespace TelvaLio.Services
{
    public interface IClientTransportFactory
    {
        IClientTransport CreateInstance();
    }
}
