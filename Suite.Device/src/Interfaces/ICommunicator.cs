/*
 * Contract for sending text commands over a port and reading the reply, with connection and busy
 * state.
 */
namespace Suite.Device.Interfaces
{
    public interface ICommunicator
    {
        bool IsPortOpen { get; }
        string PortName { get; }
        bool IsConnected { get; }

        bool IsBusy { get; set; }
        string ExecuteCommand(string command, int timeout = 300000);
        bool Connect();

        void Disconnect();
    }
}
