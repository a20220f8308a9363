/*
 * Exercise discovery, polling, sample timing and replug recovery of the amplifier chain against
 * the device that SerialStandIn serves from uniamp.py on a serial port. Each test that opens the
 * port stops every device, or shuts down the manager, in a finally block inside the using. The
 * devices therefore stop before SerialStandIn is disposed and before the next test of the Serial
 * collection, which xUnit runs one test at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.BriteZa.DeviceManager;
using Suite.Device.BriteZa.Multimeter;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// The service-side amplifier chain, Suite.Device.BriteZa.DeviceManager over Suite.Device.BriteZa.Multimeter, against the UniAmp stand-in.
    /// </summary>
    [Collection("Serial")]
    public class BriteZaAmplifierTests
    {
        /// <summary>
        /// Polls every 100 ms until the condition holds or the time is up; it never fails on its
        /// own, so callers assert the condition again afterwards.
        /// </summary>
        internal static void WaitFor(Func<bool> condition, int seconds = 8)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// First throws when no sensor has that channel number.
        /// </summary>
        private static MultimeterSensor Channel(MultimeterDevice device, int channel)
        {
            return (MultimeterSensor)device.Sensors.First(s => s.ChannelNumber == channel);
        }

        /// <summary>
        /// Each device is stopped, then shut down; the foreach cast throws on any device that is
        /// not a MultimeterDevice.
        /// </summary>
        private static void Close(IEnumerable<ICOMDevice> devices)
        {
            foreach (MultimeterDevice device in devices)
            {
                device.StopIOBackground();
                device.ShutdownDevice();
            }
        }

        [Fact]
        public void DiscoveryOfAPortGivesTheAmplifierWithItsChannelsAndSensorSerials()
        {
            var enumerator = new BriteZaDevicesEnumerator(null, null);
            using (var amplifier = new SerialStandIn("UniAmp/uniamp.py"))
            {
                // Discovery is aimed at the one port SerialStandIn opened, and Single below
                // requires that port to yield one amplifier.
                enumerator.DeviceDiscoverySpecific(amplifier.Port);
                try
                {
                    var device = (MultimeterDevice)enumerator.GetDevices().Single();
                    Assert.Equal("004217", device.SerialNumber);
                    Assert.Equal(new[] { 1, 2, 3, 5, 6, 7, 8, 9 }, device.Sensors.Select(s => s.ChannelNumber));
                    Assert.Equal("001201", Channel(device, 1).SerialNumber);
                    Assert.Equal("001203", Channel(device, 3).SerialNumber);
                    Assert.Equal(BriteZaCommonSettingSensorType.optode, Channel(device, 5).commonSensorType);
                    Assert.Equal("102003", Channel(device, 5).SerialNumber);
                }
                finally
                {
                    // Closing inside the using stops the devices before SerialStandIn is disposed.
                    Close(enumerator.GetDevices());
                }
            }
        }

        [Fact]
        public void ADataPollFillsTheSensorsValuesAndSampleBuffers()
        {
            using (var amplifier = new SerialStandIn("UniAmp/uniamp.py"))
            {
                var enumerator = new BriteZaDevicesEnumerator(null, null);
                try
                {
                    // Here GetDevices alone yields the amplifier, without a discovery aimed at the
                    // port.
                    var device = (MultimeterDevice)enumerator.GetDevices().Single();
                    // A positive value on channel 7 shows polling has begun; the extra 1100 ms
                    // lets more polls fill the buffers.
                    WaitFor(() => Channel(device, 7).GetLastValue(1, 1) > 0);
                    Thread.Sleep(1100);

                    Assert.InRange(Channel(device, 1).GetLastValue(1, 1), 110, 190);
                    Assert.InRange(Channel(device, 5).GetLastValue(1, 1), 32, 38);
                    Assert.InRange(Channel(device, 6).GetLastValue(1, 1), 21, 22);
                    Assert.InRange(Channel(device, 7).GetLastValue(1, 1), 1012, 1014);
                    foreach (var channel in new[] { 1, 2, 3 })
                    {
                        // Ten samples per channel is at least one whole poll, as the next test
                        // shows a poll adding ten values.
                        Assert.True(Channel(device, channel).GetBuffer().Length >= 10, $"samples of channel {channel}");
                    }
                }
                finally
                {
                    Close(enumerator.GetDevices());
                }
            }
        }

        [Fact]
        public void ThePollsSamplesAreSpreadOverTheSecondBeforeItsTime()
        {
            var sensor = new MultimeterSensor(1, 0);
            var time = new DateTime(2026, 5, 4, 10, 30, 15);
            sensor.AddToSamplesBuffer(new double[10], time);

            // The ten samples of one poll sit 99 ms apart and end at the poll's time: index 0 gets
            // 99 * (0 - 9) = -891 ms, index 9 the time itself.
            Assert.Equal(Enumerable.Range(0, 10).Select(i => time.AddMilliseconds(99 * (i - 9))), sensor.GetBuffer().Select(s => s.Time));
        }

        [Fact]
        public void ARepluggedAmplifierIsResumed()
        {
            using (var amplifier = new SerialStandIn("UniAmp/uniamp.py"))
            {
                var manager = new DeviceManager(null, null);
                try
                {
                    var device = (MultimeterDevice)manager.GetDevices().Single();

                    // Within WaitFor's 8 seconds the device must pause after unplug, then start
                    // again and be active after plug.
                    amplifier.Ask("unplug");
                    WaitFor(() => device.DeviceState == BriteZaDeviceState.Paused);
                    Assert.Equal(BriteZaDeviceState.Paused, device.DeviceState);

                    amplifier.Ask("plug");
                    WaitFor(() => device.DeviceState == BriteZaDeviceState.Started);
                    Assert.Equal(BriteZaDeviceState.Started, device.DeviceState);
                    Assert.True(device.IsActive);
                }
                finally
                {
                    // The manager's Shutdown ends the test here, in place of Close, before
                    // SerialStandIn is disposed.
                    manager.Shutdown();
                }
            }
        }
    }
}
