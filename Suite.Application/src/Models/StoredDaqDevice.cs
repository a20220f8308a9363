using System.Collections.Generic;
using System.Linq;
using Suite.Device;
using Suite.Device.Interfaces;

namespace Suite.Application.Models
{
    /// <summary>
    /// A device of a stored experiment, as its Device row describes it: its sensors and what it is, with no
    /// connection to the instrument, so it sends and reads nothing.
    /// </summary>
    public class StoredDaqDevice : DaqDevice, IDAQDevice
    {
        public override IEnumerable<ISensor> Sensors { get; set; }

        public bool CanPushCalibrations { get; set; }

        public bool IsAlive => false;

        public string ConnectionPort => "";

        public string DeviceDescription => Name;

        public ISensor GetSensor(int channelNr)
        {
            return Sensors.FirstOrDefault(s => s.ChannelNumber == channelNr);
        }

        public int GetNumberOfChannels()
        {
            return Sensors.Count();
        }

        public bool SendInitCommand() => false;

        public bool Connect() => false;

        public bool Disconnect() => true;

        public bool StartIOBackground() => false;

        public bool StopIOBackground() => true;

        public int InWord(int portNum) => 0;

        public void OutWord(int portNum, int portVal)
        {
        }

        public void UpdateChannelSettings(int channel)
        {
        }

        public void ALoadQueue(IList<ISensor> channelSettings)
        {
        }

        public int GetBatteryStatus() => 0;

        public string GetExtPowerStatus() => "";
    }
}
