// Stand-in for the Suite.Device.UL driver: the simulated board of its debug mode. It has three
// DummySensors, and while its background input runs it has each of them compute its value from the
// time (a sine, a cosine and a square wave).
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;

namespace Suite.Device.UL
{
    public class DummyULDevice : DaqDevice, IDAQDevice
    {
        private const int Channels = 3;
        private const int SampleInterval = 100;

        private Timer _timer;

        public DummyULDevice()
        {
            DeviceType = DeviceType.Dummy;
            SerialNumber = "0";
            Sensors = Enumerable.Range(0, Channels).Select(channel => (ISensor)new DummySensor(channel)).ToList();
            IsAlive = true;
        }

        public override IEnumerable<ISensor> Sensors { get; set; }

        public bool CanPushCalibrations { get; set; }

        public bool IsAlive { get; private set; }

        public string ConnectionPort => "";

        public string DeviceDescription => "Simulated board";

        public ISensor GetSensor(int channelNr)
        {
            return Sensors.FirstOrDefault(s => s.ChannelNumber == channelNr);
        }

        public bool SendInitCommand()
        {
            return true;
        }

        public bool Connect()
        {
            IsAlive = true;
            return true;
        }

        public bool Disconnect()
        {
            StopIOBackground();
            return true;
        }

        public bool StartIOBackground()
        {
            if (_timer == null)
                _timer = new Timer(Sample, null, 0, SampleInterval);
            return true;
        }

        public bool StopIOBackground()
        {
            _timer?.Dispose();
            _timer = null;
            return true;
        }

        private void Sample(object state)
        {
            foreach (DummySensor sensor in Sensors)
                sensor.LastSignal = 0;
        }

        public int InWord(int portNum)
        {
            return 0;
        }

        public void OutWord(int portNum, int portVal)
        {
        }

        public int GetNumberOfChannels()
        {
            return Channels;
        }

        public void UpdateChannelSettings(int channel)
        {
        }

        public void ALoadQueue(IList<ISensor> channelSettings)
        {
        }

        public int GetBatteryStatus()
        {
            return 0;
        }

        public string GetExtPowerStatus()
        {
            return "";
        }

        public class DummyDeviceEnumerator : IDeviceEnumerator
        {
            public List<string> Exceptions { get; set; } = new List<string>();

            public IEnumerable<ICOMDevice> FindDevices()
            {
                var device = new DummyULDevice();
                device.StartIOBackground();
                return new List<ICOMDevice> { device };
            }
        }
    }
}
