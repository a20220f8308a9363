using System;
using System.Linq;
using Suite.Device.Enums;
using Suite.Device.Motor;
using Suite.Device.Plugins;
using Xunit;
using ActivationContext = Suite.Device.Plugins.ActivationContext;

namespace Suite.Device.Serial.Tests
{
    public class PluginManagerTests
    {
        private class Plugin : IPlugin
        {
            public ActivationContext? Activated { get; private set; }

            public bool Activate(ActivationContext context)
            {
                Activated = context;
                return true;
            }

            public string Title => "Channel settings";

            public Uri IconUri => null;
        }

        [Fact]
        public void AMotorsPluginIsFoundAndActivatedForThatMotorAndNotForAnother()
        {
            var motor = new ManualMotorDevice(MotorAxis.X);
            var other = new ManualMotorDevice(MotorAxis.Z);
            var plugin = new Plugin();
            ManagerHolder.Instance.RegisterPlugin(new ActivationContext { MotorDevice = motor, Type = PluginType.ChannelEditor },
                plugin, out var id);
            try
            {
                var context = new ActivationContext { MotorDevice = motor, Type = PluginType.ChannelEditor };
                var registration = ManagerHolder.Instance.GetRegistrations(context).Single();
                ManagerHolder.Instance.Activate(registration, context);

                Assert.Same(motor, plugin.Activated?.MotorDevice);
                Assert.DoesNotContain(ManagerHolder.Instance.GetRegistrations(
                    new ActivationContext { MotorDevice = other, Type = PluginType.ChannelEditor }), r => r.Id == id);
                Assert.DoesNotContain(ManagerHolder.Instance.GetRegistrations(
                    new ActivationContext { Type = PluginType.ChannelEditor }), r => r.Id == id);
            }
            finally
            {
                ManagerHolder.Instance.UnregisterPlugin(id);
                motor.Disconnect();
                other.Disconnect();
            }
        }
    }
}
