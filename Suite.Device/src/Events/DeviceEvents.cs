/*
 * Declares the handler delegate for channel data changes, which receives the sender and a
 * ChannelsDataChangedEventArgs.
 */
using Suite.Foundation;
using Suite.Device.Interfaces;
using Suite.Device.Enums;
using Suite.Device.Sensors;

namespace Suite.Device.Events
{
    public class DeviceEvents
    {
        public delegate void ChannelsDataChangedEventHandler(object sender, ChannelsDataChangedEventArgs eventArgs);
    }
}
