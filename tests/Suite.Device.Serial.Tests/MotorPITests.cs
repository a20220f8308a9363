using System.Globalization;
using System.Threading;
using Suite.Device.Enums;
using Suite.Device.MotorPI;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    [Collection("Serial")]
    public class MotorPITests
    {
        public MotorPITests()
        {
            // Installed before each test, since xUnit makes a new instance per test.
            MonoSerialEvents.Install();
        }

        /// <summary>Port discovery is by WMI, which Mono lacks: the job starts at the port the scan would give.</summary>
        [Fact]
        public void IdentifiesTheControllerOnItsPortMovesAndReadsThePositionUnderADecimalCommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a decimal comma. The previous culture is restored in the finally block.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            using (var standIn = new SerialStandIn("MotorControllers/pigcs.py"))
            {
                var communicator = new Communicator(standIn.Port);
                try
                {
                    Assert.True(communicator.Connect());
                    Assert.StartsWith("MOTCON stand-in", communicator.DeviceIdentification);
                    var motor = new MotorDevice(communicator, MotorAxis.X);
                    Assert.True(motor.CheckIfAxisExists(communicator.ID));
                    Assert.False(new MotorDevice(communicator, MotorAxis.Y).CheckIfAxisExists(communicator.ID));
                    Assert.Equal(1000, motor.Velocity);

                    // The stream must run before the move, or Position is never updated.
                    motor.StartPositionStream();
                    motor.MoveRelative(500, false);
                    Assert.True(DispatcherPump.Until(() => motor.Position == 500, 5000));

                    motor.StartFreeMove(-1000);
                    // The free move toward -1000 ends at 400.
                    Assert.True(DispatcherPump.Until(() => motor.Position == 400, 5000));
                    Assert.Equal("0.400000", standIn.Ask("position"));
                }
                finally
                {
                    communicator.Disconnect();
                    Thread.CurrentThread.CurrentCulture = culture;
                }
            }
        }
    }
}
