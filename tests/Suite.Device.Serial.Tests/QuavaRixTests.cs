using System.Linq;
using System.Windows.Threading;
using Suite.Device.Enums;
using Suite.Device.Plugins;
using Suite.Device.QuavaRix;
using Suite.Device.QuavaRix.Plugins.ChannelSetting;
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
                    motor.MoveAbsolute(125, false);
                    Assert.True(DispatcherPump.Until(() => motor.Position == 125 && standIn.Ask("moving 1") == "False", 5000));
                    Assert.Equal("0.125000", standIn.Ask("position 1"));

                    // Each motor's channel plug-in is the one the motors module lists for that motor (PluginType.ChannelEditor).
                    var registrations = devices.Select(d => ManagerHolder.Instance.GetRegistrations(
                        new ActivationContext { MotorDevice = d, Type = PluginType.ChannelEditor }).Single()).ToList();
                    Assert.NotEqual(registrations[0].Id, registrations[1].Id);

                    var viewModel = new ViewModel(motor, motor.Channel, Dispatcher.CurrentDispatcher, null);
                    viewModel.IsChecked_Purple = true;
                    viewModel.SetCommand.Execute(null);
                    Assert.Equal("1 0 1", standIn.Ask("led 1"));
                    Assert.Equal("0 1 0", standIn.Ask("led 2"));
                }
                finally
                {
                    devices.ForEach(d => d.Disconnect());
                }
            }
        }
    }
}
