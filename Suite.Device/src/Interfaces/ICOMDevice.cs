/*
 * Minimal contract for a device reached over a communication port.
 */
namespace Suite.Device.Interfaces
{
    public interface ICOMDevice
    {
        bool SendInitCommand();
        bool IsAlive { get; }
        string ConnectionPort { get; }
        bool Disconnect();
    }
}
