using System.Linq;
using Suite.Device.Enums;
using Suite.Device.Motor;
using Suite.Device.Motor.Events;
using Suite.Device.Motor.Interface;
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

                    // The driver's polling timers only tick while the dispatcher runs, so the wait
                    // pumps it rather than sleeping; both the position and at least one
                    // MotionStopped are required.
                    Assert.True(DispatcherPump.Until(() => motor.Position == 150 && stops > 0, 5000));
                    Assert.Equal("300", standIn.Ask("position 1"));
                    Assert.Equal("0", standIn.Ask("position 0"));
                }
                finally
                {
                    // Every found device is disconnected, even when an assertion fails, so the
                    // next test's scan can open the ports again.
                    devices.ForEach(d => d.Disconnect());
                }
            }
        }

        /// <summary>A controller link that answers every command with one reply.</summary>
        private sealed class ReplyCommunicator : IMotorCommunicator
        {
            public string Reply;
            public event EventHandlers.PositionEventHandler PositionChanged { add { } remove { } }
            public event EventHandlers.StatusEventHandler StatusChanged { add { } remove { } }
            public bool IsPortOpen { get { return true; } }
            public string PortName { get { return "COM1"; } }
            public bool IsConnected { get { return true; } }
            public bool IsBusy { get; set; }
            public string ExecuteCommand(string command, int timeout = 300000) { return Reply; }
            public bool Connect() { return true; }
            public void Disconnect() { }
            public void StartStreaming(MotorAxis axis) { }
            public void StopStreaming(MotorAxis axis) { }
        }

        [Fact]
        public void AnAccelerationReplyAfterALineBreakIsReadFromItsDigits()
        {
            // The reply starts with a line break and pads the value with a sign and zeros; 2500
            // must still come out.
            var motor = new MotorDevice(new ReplyCommunicator { Reply = "\r\n1GA:+0000002500" }, MotorAxis.X);

            Assert.Equal(2500, motor.GetAcceleration());
        }
    }
}
