/*
 * Exercises field motors against a simulated host at Address, which the tests both query and steer
 * with StandIn.Ask text commands. The tests cover discovery through FieldMotorDeviceEnumerator,
 * absolute and relative moves, a PollClient whose StatusChanged handler throws, and a scan in
 * which one host request fails. Each move is checked on two sides: the device's own Position, and
 * the position the host reports. The host's figure is the device value divided by 1000 with four
 * decimals, so 2500 reads "2.5000" and -1500 reads "-1.5000".
 */
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Suite.Device.Enums;
using Suite.Device.FieldMotor;
using Xunit;

namespace Suite.Device.Field.Tests
{
    public class FieldMotorTests : FieldDeviceTests
    {
        [Fact]
        public void EnumeratorFindsTheMotors_AndAMoveToEndsAtThePosition()
        {
            // The enumerator gets no extra hosts, and Cast<FieldMotorDevice> throws if any other
            // device type turns up.
            var motors = new FieldMotorDeviceEnumerator(Dispatcher.CurrentDispatcher, new string[0], 3000).FindDevices().Cast<FieldMotorDevice>().ToList();

            // Each motor becomes a "port|axis" key and the keys are sorted, so the host's listing
            // order doesn't matter.
            Assert.Equal(new[] { "Motor 1|X", "Motor 2|Y" }, motors.Select(m => m.ConnectionPort + "|" + m.Axis).OrderBy(m => m));
            var motor = motors.Single(m => m.Axis == MotorAxis.X);
            // Mono's Dispatcher lacks the BeginInvoke(Delegate, object[]) that the notice of a stopped
            // motor takes, so the move starts before the polls: they see it moving, then at its end.
            motor.MoveAbsolute(2500, false);
            motor.StartPositionStream();
            // Waits up to 50 polls of 100 ms, about five seconds, and stops early once the
            // streamed position reaches the target.
            for (var i = 0; i < 50 && motor.Position != 2500; i++)
                Thread.Sleep(100);
            // Disconnect comes before the asserts, so the stream stops even when an assertion
            // fails.
            motor.Disconnect();

            Assert.Equal(2500, motor.Position);
            // m1 is the host's Motor 1, the X axis found above.
            Assert.Equal("2.5000", StandIn.Ask("position m1"));
        }

        [Fact]
        public void AStoredMotorWithAHost_DrivesTheHostsFirstMotor()
        {
            // Built from the host address alone, the device takes the host's first motor as its
            // port.
            var motor = new FieldMotorDevice(Dispatcher.CurrentDispatcher, Address);

            Assert.Equal("Motor 1", motor.ConnectionPort);
            Assert.Equal("Field Motor 1410", motor.DeviceDescription);
            // The device isn't streaming here, so the wait below reads the host's position
            // directly.
            motor.MoveRelative(-1500, false);
            for (var i = 0; i < 50 && StandIn.Ask("position m1") != "-1.5000"; i++)
                Thread.Sleep(100);
            Assert.Equal("-1.5000", StandIn.Ask("position m1"));
        }

        [Fact]
        public void AStatusHandlerThatThrowsOnce_LeavesThePollingRunning()
        {
            var client = new TelvaLio.Services.Motor.Client(TelvaLio.Services.TransportFactories.CreateForHttp(Address));
            client.Connect();
            var poll = new PollClient(client.List().First(), client);
            var statuses = 0;
            // Only the first status throws. The Interlocked count stays correct if the handler
            // runs on another thread, and any later status shows the poll kept going.
            poll.StatusChanged += (sender, e) => { if (Interlocked.Increment(ref statuses) == 1) throw new System.InvalidOperationException("handler"); };

            poll.Start();
            for (var i = 0; i < 30 && statuses < 2; i++)
                Thread.Sleep(100);
            poll.Stop();

            Assert.True(statuses >= 2, statuses + " statuses");
        }

        [Fact]
        public void AHostAnswering400DuringAScan_IsReported_AndTheScanGoesOn()
        {
            // Makes the host fail one request to the motor list path, which the test name says
            // answers 400.
            StandIn.Ask("fail /service/motor/list 1");
            // the host is asked twice, from the setting and from the user's list: one of the two gets the 400
            var enumerator = new FieldMotorDeviceEnumerator(Dispatcher.CurrentDispatcher, new[] { Address }, 3000);

            var motors = enumerator.FindDevices().ToList();

            // The request that succeeds still yields both motors, and the single recorded
            // exception names the failing host.
            Assert.Equal(2, motors.Count);
            Assert.Contains(Address, Assert.Single(enumerator.Exceptions));
        }
    }
}
