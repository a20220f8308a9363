/*
 * Checks that devices and sensors saved through InstrumentsService for an experiment come back
 * from ApplicationService. The loaded devices and sensors must keep the same properties, order and
 * sensor classes. The ExperimentFile base supplies App, whose experiment id ties the save and the
 * load together.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Application.Service;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Device.UL;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Tests;
using Suite.Module.Instruments.Services;
using Xunit;

namespace Suite.Application.Tests
{
    /// <summary>
    /// An opened experiment gets back the devices and sensors that its start saved.
    /// </summary>
    public class DeviceTests : ExperimentFile
    {
        // The program's own assembly, with its bindings, is in the domain when the resolver is made, as it is in a run.
        private static readonly System.Reflection.Assembly Program = typeof(Suite.Application.Models.ApplicationModel).Assembly;

        /// <summary>
        /// Creates the sensor through the SensorManager singleton with no calibration, then sets
        /// the name and number that the loaded copy must match.
        /// </summary>
        private static ISensor Sensor(string typeId, int channel, string name, long number)
        {
            var sensor = SensorManager.Instance.CreateLoadTimeSensor(typeId, CalibrationType.None, channel);
            sensor.Name = name;
            sensor.Number = number;
            return sensor;
        }

        [Fact]
        public void LoadDevicesGivesTheDevicesAndSensorsThatWereSaved()
        {
            // Unit, type, gain and serial are set away from their defaults so the comparison
            // covers them; the temperature sensor keeps its defaults.
            var oxygen = Sensor("AaOptodeOxygen", 0, "Oxygen", 1);
            oxygen.Unit = SensorUnit.umolL;
            oxygen.Type = SensorType.O2;
            oxygen.Gain = DeviceRange.Bipolar2Volt;
            oxygen.SerialNumber = "OP-7";
            var temperature = Sensor("AaOptodeTemperature", 1, "Temperature", 2);
            var second = Sensor("AaOptodeOxygen", 1, "Second", 3);
            second.Comment = "chamber 2";
            // The second device has a serial number but no name, and its one sensor sits on
            // channel 1, which the GetSensor check below relies on.
            var saved = new List<AppDaqDevice>
            {
                new AppDaqDevice { Device = new DummyULDevice { Name = "Board" }, Sensors = new List<ISensor> { oxygen, temperature } },
                new AppDaqDevice { Device = new DummyULDevice { SerialNumber = "2" }, Sensors = new List<ISensor> { second } }
            };
            new InstrumentsService().SaveDevices(App.ExperimentSettings.ExperimentId, saved);

            var loaded = new ApplicationService().LoadDevices(App.ExperimentSettings.ExperimentId);

            // Sequences are compared in order, so loading must keep the saved order of devices and
            // of their sensors; Class checks that each sensor comes back as the same runtime type.
            Assert.Equal(saved.Select(d => new { d.Device.Id, d.Device.Name, d.Device.DeviceType, d.Device.SerialNumber }),
                loaded.Select(d => new { d.Device.Id, d.Device.Name, d.Device.DeviceType, d.Device.SerialNumber }));
            Assert.Equal(saved.Select(d => d.Sensors.Select(s => new { s.Id, s.Name, s.ChannelNumber, s.Number, s.Unit, s.Type, s.Gain, s.SerialNumber, s.Comment, Class = s.GetType() })),
                loaded.Select(d => d.Sensors.Select(s => new { s.Id, s.Name, s.ChannelNumber, s.Number, s.Unit, s.Type, s.Gain, s.SerialNumber, s.Comment, Class = s.GetType() })));
            // The device's channel-1 sensor must be the very instance held in the loaded sensor
            // list.
            Assert.Same(loaded[1].Sensors[0], loaded[1].Device.GetSensor(1));
            Assert.False(loaded[0].Device.IsAlive);
        }
    }
}
