/*
 * Declares the handler signature for events that announce a change in devices.
 */
namespace Suite.Infrastructure.Events
{
    public class InfrastructureEvents
    {
        public delegate void DevicesChangedEventHandler(object sender, DevicesChangedEventArgs eventArgs);
    }
}
