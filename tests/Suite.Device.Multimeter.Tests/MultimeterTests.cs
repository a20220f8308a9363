using System;
using System.Linq;
using System.Threading;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Xunit;

namespace Suite.Device.Multimeter.Tests
{
    public class MultimeterTests
    {
        [Fact]
        public void EnumeratorFindsTheBoardChannelsAndAReadingAveragesTheSimulatedVoltage()
        {
            var devices = new MultimeterDeviceEnumerator().FindDevices().Cast<MultimeterDevice>().ToList();

            Assert.Equal(new[] { "MMM 1", "MMM 2" }, devices.Select(d => d.ConnectionPort));
            MultimeterDevice device = devices[0];
            Assert.Equal("10601", device.SerialNumber);
            Assert.Equal(DeviceType.MicroCYRANA6, device.DeviceType);
            var sensors = device.Sensors.Cast<MultimeterSensor>().ToList();
            Assert.Equal(new[] { SensorType.O2, SensorType.Temperature, SensorType.pH, SensorType.Redox, SensorType.None, SensorType.None },
                sensors.Select(s => s.Type).ToArray());
            Assert.Equal(new[] { true, true, true, true, false, true }, sensors.Select(s => s.IsActive).ToArray());

            // The infrastructure takes every data-acquisition device as an IDAQDevice.
            var daq = (IDAQDevice)device;
            Assert.True(daq.StartIOBackground());
            try
            {
                // Asking whether the board is there leaves it streaming.
                Assert.True(daq.IsAlive);
                Thread.Sleep(700);
                // Channel 0 of the first board: 250 mV plus a 40 mV sine at 5 Hz, sampled 1000 times a
                // second. 0.4 s holds two whole periods, whose sine sums to zero, so the offset remains
                // within the rounding of 16-bit codes over the 5 V range (half a step, 0.08 mV).
                Assert.Equal(250.0, sensors[0].GetLastValue(1.0, 0.4), 0.08);
                Assert.Equal(-80.0, sensors[2].GetLastValue(0.4, 1.0), 0.08);
            }
            finally
            {
                daq.StopIOBackground();
            }
        }

        [Fact]
        public void AcquisitionStoppedAndStartedAgain_ReadsTheBoardAgain()
        {
            var daq = (IDAQDevice)new MultimeterDeviceEnumerator().FindDevices().First();
            var sensor = daq.Sensors.First();
            Assert.True(daq.StartIOBackground());
            daq.StopIOBackground();
            Thread.Sleep(300);
            int readings = sensor.GetValues(DateTime.MinValue, DateTime.MaxValue).Count;

            Assert.True(daq.StartIOBackground());
            try
            {
                Thread.Sleep(500);
                Assert.True(sensor.GetValues(DateTime.MinValue, DateTime.MaxValue).Count > readings);
            }
            finally
            {
                daq.StopIOBackground();
            }
        }
    }
}
