/*
 * Checks that the multi-sensor view model answers a MsgRequestSensorsSelected message with a
 * MsgSensorsSelected message. That answer carries only the ticked sensors, in the order they were
 * listed.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.Device.UL;
using Suite.Infrastructure;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.Tests;
using Suite.Module.Sensors.ViewModels;
using Xunit;

namespace Suite.Module.Tests
{
    public class SensorsTests : ExperimentFile
    {
        [Fact]
        public void RequestedSelectionIsAnsweredWithTheTickedSensors()
        {
            // The three sensors are assigned to the device manager before the view model is
            // resolved. The view model's Sensors rows then hold these three.
            var sensors = new List<ISensor>
            {
                new Suite.Device.Sensors.Sensor(0, 1) { Name = "O2" },
                new Suite.Device.Sensors.Sensor(1, 2) { Name = "pH" },
                new Suite.Device.Sensors.Sensor(2, 3) { Name = "Temperature" }
            };
            App.DeviceManager.ExperimentDaqDevices = new List<AppDaqDevice> { new AppDaqDevice { Device = new DummyULDevice(), Sensors = sensors } };
            // As the multi-select view's locator makes it.
            var viewModel = (MultiSensorsViewModel)ProgramAssemblies.Resolver.Get(typeof(MultiSensorsViewModel));
            var answers = new List<MsgSensorsSelected>();
            var receiver = new object();
            // Answers are collected so the test can check that exactly one was sent.
            App.Messenger.Register<MsgSensorsSelected>(receiver, answers.Add);
            try
            {
                // A logger experiment starts with every sensor ticked.
                viewModel.Sensors.Single(row => row.Sensor.Name == "pH").IsSelected = false;

                // As the logger and profiling modules ask for it.
                App.Messenger.Send(new MsgRequestSensorsSelected());

                // Only pH was unticked, so the answer keeps O2 and Temperature in their original
                // order.
                Assert.Equal(new[] { "O2", "Temperature" }, answers.Single().Sensors.Select(sensor => sensor.Name));
            }
            finally
            {
                // The view model is unregistered as well as the receiver, because it answered the
                // request through the messenger.
                App.Messenger.Unregister(receiver);
                App.Messenger.Unregister(viewModel);
            }
        }
    }
}
