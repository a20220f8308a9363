/*
 * Checks the QuavaRix motor driver against a scripted controller on a serial port. Its enumerator
 * finds one motor per configured axis, each with its own channel, and an absolute move is followed
 * to its end. A LED colour chosen in the channel-setting plug-in's view model must reach both the
 * controller and the motors module's row for that motor. Each test opens the controller in a using
 * block and disconnects every found motor in finally, so the port is released before the
 * controller closes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using Suite.Device.Enums;
using Suite.Device.Plugins;
using Suite.Device.QuavaRix;
using Suite.Device.QuavaRix.Plugins.ChannelSetting;
using Suite.Module.Motors.Models;
using Suite.Module.Motors.ViewModels;
using Xunit;
using ActivationContext = Suite.Device.Plugins.ActivationContext;

namespace Suite.Device.Serial.Tests
{
    [Collection("Serial")]
    public class QuavaRixTests
    {
        public QuavaRixTests()
        {
            MonoSerialEvents.Install();
            // The plug-in's icon is a pack URI, whose scheme WindowsBase registers as a WPF program loads it.
            _ = System.IO.Packaging.PackUriHelper.UriSchemePack;
        }

        [Fact]
        public void FindDevicesGivesTheChannelsAnAbsoluteMoveEndsThereAndTheLedColourReachesTheController()
        {
            // The second argument lists the controller's axes; the assertion below shows two axes
            // give channels 1 and 2, in that order.
            using (var standIn = new SerialStandIn("MotorControllers/unimotcon.py", "X Z"))
            {
                var devices = new MotorDeviceEnumerator().FindDevices().Cast<MotorDevice>()
                    .Where(d => d.ConnectionPort == standIn.Port).ToList();
                try
                {
                    // The motor scan goes on with the MC 232 controllers' scan, which tries every port.
                    new Suite.Device.Motor.MotorDeviceEnumerator().FindDevices();
                    Assert.Equal(new[] { (1, MotorAxis.X), (2, MotorAxis.Z) }, devices.Select(d => (d.Channel, d.Axis)).ToArray());
                    var motor = devices[0];

                    motor.StartPositionStream();
                    // The controller reports position with a factor of 1000 against the motor: a
                    // move to 125 reads back as 0.125000.
                    motor.MoveAbsolute(125, false);
                    // Waiting for the controller to report that it has stopped, as well as for the
                    // streamed position, keeps the position query below from running while the
                    // move is still in progress.
                    Assert.True(DispatcherPump.Until(() => motor.Position == 125 && standIn.Ask("moving 1") == "False", 5000));
                    Assert.Equal("0.125000", standIn.Ask("position 1"));

                    // Each motor's channel plug-in is the one the motors module lists for that motor (PluginType.ChannelEditor).
                    var registrations = devices.Select(d => ManagerHolder.Instance.GetRegistrations(
                        new ActivationContext { MotorDevice = d, Type = PluginType.ChannelEditor }).Single()).ToList();
                    // The two channels of one controller must get different channel-editor
                    // plug-ins, and Single requires exactly one for each motor.
                    Assert.NotEqual(registrations[0].Id, registrations[1].Id);

                    // Built for channel 1; setting purple and executing SetCommand must change
                    // only that channel, since led 2 still gives a different answer.
                    var viewModel = new ViewModel(motor, motor.Channel, Dispatcher.CurrentDispatcher, null);
                    viewModel.IsChecked_Purple = true;
                    viewModel.SetCommand.Execute(null);
                    Assert.Equal("1 0 1", standIn.Ask("led 1"));
                    Assert.Equal("0 1 0", standIn.Ask("led 2"));
                }
                finally
                {
                    // Disconnecting every found motor, even after a failed assertion, frees the
                    // port before the using block disposes the controller.
                    devices.ForEach(d => d.Disconnect());
                }
            }
        }

        [Fact]
        public void ALedColourSetThroughTheChannelPlugInShowsInTheMotorsRowOfThatMotor()
        {
            using (var standIn = new SerialStandIn("MotorControllers/unimotcon.py", "X"))
            {
                var motor = new MotorDeviceEnumerator().FindDevices().Cast<MotorDevice>().Single(d => d.ConnectionPort == standIn.Port);
                try
                {
                    // The row wraps the same motor object that the plug-in's view model changes,
                    // so the colour has to travel through the motor to reach it.
                    var row = new MotorViewModel(new MotorModel(motor));
                    var changed = new List<string>();
                    row.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

                    var viewModel = new ViewModel(motor, motor.Channel, Dispatcher.CurrentDispatcher, null);
                    viewModel.IsChecked_Purple = true;
                    viewModel.SetCommand.Execute(null);
                    // Read as the row's binding reads it.
                    var shown = TypeDescriptor.GetProperties(row)["SelectedLedColor"].GetValue(row);
                    // #FFFF00FF is the ARGB text a WPF Color gives for an opaque colour with full
                    // red and blue and no green.
                    Assert.Equal("#FFFF00FF", TypeDescriptor.GetProperties(shown)["Color"].GetValue(shown).ToString());
                    Assert.Contains("SelectedLedColor", changed);
                }
                finally
                {
                    motor.Disconnect();
                }
            }
        }
    }
}
