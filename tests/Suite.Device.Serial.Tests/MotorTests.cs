using System.Linq;
using Suite.Device.Enums;
using Suite.Device.Motor;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    [Collection("Serial")]
    public class MotorTests
    {
        public MotorTests()
        {
            MonoSerialEvents.Install();
        }

        [Fact]
        public void ScanFindsTheAxesOfTheControllerAndARelativeMoveEndsAtTheNewPosition()
        {
            using (var standIn = new SerialStandIn("MotorControllers/mc232.py", "1 0"))
            {
                var devices = new MotorDeviceEnumerator().FindDevices().Cast<MotorDevice>().ToList();
                try
                {
                    Assert.Equal(new[] { MotorAxis.X, MotorAxis.Z },
                        devices.Where(d => d.ConnectionPort == standIn.Port).Select(d => d.Axis).ToArray());
                    var motor = devices.Single(d => d.Axis == MotorAxis.X);
                    var stops = 0;
                    motor.MotionStopped += (sender, e) => stops++;

                    motor.StartPositionStream();
                    motor.MoveRelative(150, false);

                    // Both the position and at least one MotionStopped are needed, so the move is
                    // known to have ended.
                    Assert.True(DispatcherPump.Until(() => motor.Position == 150 && stops > 0, 5000));
                    Assert.Equal("300", standIn.Ask("position 1"));
                    Assert.Equal("0", standIn.Ask("position 0"));
                }
                finally
                {
                    // Every device the scan found is disconnected, including those on other ports.
                    devices.ForEach(d => d.Disconnect());
                }
            }
        }
    }
}
