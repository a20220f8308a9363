using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Sensors;
using Suite.Device.BriteZa.BriteZaServiceClient;

namespace Suite.Device.BriteZa.BriteZaDevice
{
    /// <summary>
    /// The amplifiers known to the application and the way the service's measurement stream
    /// reaches them: each streamed sensor's samples (or, where it has none, its latest value) go
    /// into the buffer of the sensor on the same device serial and channel.
    /// </summary>
    public class BriteZaDataExchange
    {
        public ResetBriteZaConnection reset_connection_delegate;

        public List<BriteZaMmm> BriteZaDevices { get; } = new List<BriteZaMmm>();

        /// <summary>
        /// A device whose serial is already known keeps its object, so the sensors the application
        /// holds go on receiving values.
        /// </summary>
        public void AddToDeviceList(BriteZaMmm device)
        {
            lock (BriteZaDevices)
            {
                if (!BriteZaDevices.Any(d => d.SerialNumber == device.SerialNumber))
                {
                    BriteZaDevices.Add(device);
                }
            }
        }

        public void BriteZaListDuplexCallback_DeviceMeasurementEvent(object sender, DeviceMeasurementEventArgs e)
        {
            reset_connection_delegate?.Invoke();
            foreach (var streamed in e.devices)
            {
                BriteZaMmm device;
                lock (BriteZaDevices)
                {
                    device = BriteZaDevices.FirstOrDefault(d => d.SerialNumber == streamed.serial.PadLeft(6, '0'));
                }
                if (device == null)
                {
                    continue;
                }
                foreach (var streamedSensor in streamed.sensors)
                {
                    var sensor = device.Sensors.FirstOrDefault(s => s.ChannelNumber == streamedSensor.sensorChannelNumber);
                    if (sensor == null)
                    {
                        continue;
                    }
                    var samples = streamedSensor.Buffer != null && streamedSensor.Buffer.Length > 0
                        ? streamedSensor.Buffer
                        : new[] { new SensorData { ChannelNumber = sensor.ChannelNumber, Time = DateTime.Now, Value = streamedSensor.LatestValue } };
                    sensor.AddToBuffer(samples);
                }
            }
        }
    }
}
