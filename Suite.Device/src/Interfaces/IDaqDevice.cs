/*
 * Contract for a data acquisition device, adding to IDevice and ICOMDevice raw port word I/O,
 * background I/O start and stop, channel count and per-channel settings, and battery and external
 * power status.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Suite.Device.Sensors;

namespace Suite.Device.Interfaces
{
    public interface IDAQDevice : IDevice, ICOMDevice
    {
        bool Connect();
        int InWord(int portNum);
        void OutWord(int portNum, int portVal);
        bool StartIOBackground();
        bool StopIOBackground();
        int GetNumberOfChannels();
        string DeviceDescription { get; }
        string SerialNumber { get; set; }
        void UpdateChannelSettings(int channel);
        void ALoadQueue(IList<ISensor> channelSettings);
        int GetBatteryStatus();
        string GetExtPowerStatus();
    }
}
